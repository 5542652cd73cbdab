using System.Text;
using ScriptEngine.Legacy;
using Xunit;

namespace Game.Tests
{
    // The legacy story container: a story sheet written as binary XML loads back as the same tree.
    public class LegacyStoryTests
    {
        [Fact]
        public void BinaryXmlRoundTripKeepsTreeAndDropsEmptyElements()
        {
            var doc = new TinyBinaryXml(TinyBinaryXml.VaplVer.VER_30);
            doc.LoadXml("<game><game_id>12</game_id><game_name>朝の約束</game_name><app_name></app_name></game>");
            var bytes = doc.WriteBinaryXml(Encoding.UTF8).ToArray();

            var back = new TinyBinaryXml(TinyBinaryXml.VaplVer.VER_30);
            Assert.True(back.LoadBinaryXml(Encoding.UTF8, bytes));
            Assert.Equal("<game><game_id>12</game_id><game_name>朝の約束</game_name></game>", back.OuterXml);
            Assert.False(back.LoadBinaryXml(Encoding.UTF8, new byte[] { 3, 1 }));
        }
    }
}
