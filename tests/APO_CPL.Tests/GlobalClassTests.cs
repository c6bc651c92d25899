/*
 * Checks GlobalClass string escaping and the round trip between decibels and volume scalars.
 */
using APO_CPL;
using Xunit;

public class GlobalClassTests
{
    [Fact]
    public void XamlEncoderEscapesEachCharacterOnce()
    {
        // An existing entity is escaped again, so each ampersand is replaced once.
        Assert.Equal("&lt;a href=&quot;x&quot;&gt;&amp;amp;&lt;/a&gt;", GlobalClass.XamlEncoder("<a href=\"x\">&amp;</a>"));
    }

    [Fact]
    public void VolumeConversionsAgree()
    {
        float scalar = GlobalClass.GetVolumeScalarByDecibel(0, 1, -6);
        Assert.Equal(50.1f, scalar, 1);
        Assert.Equal(-6f, GlobalClass.GetDecibelByVolumeScalar(0, 1, scalar), 3);
    }
}
