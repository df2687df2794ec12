/*
 * Tests for the XML save helpers, run against each test's own data folder. Documents are written
 * as plain or encoded text, optionally with a backup copy, and read back through
 * LoadXmlDocumentFromSave. Other checks cover the typed attribute getters, which return the given
 * default when a value is missing or cannot be parsed, and the round trip of dates and durations
 * through attributes.
 */
using System;
using System.IO;
using System.Xml;
using EvbeRo.State.Common;
using EvbeRo.Utils;
using EvbeRo.Utils.XmlUtils;
using Xunit;

namespace Game.Tests
{
    public class XmlUtilsTests : World
    {
        static XmlDocument Doc(string coins)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("root");
            doc.AppendChild(root);
            root.AddAttrValue("coins", coins);
            return doc;
        }

        /// <summary>
        /// Returns "none" when the root has no coins attribute.
        /// </summary>
        static string Coins(XmlDocument doc) => XmlUtils.SelectSingleNode(doc, "root").GetAttrValue("coins", "none");

        [Fact]
        public void SaveWithBackupReadsBackAndDamagedMainFallsBackToBackup()
        {
            // The last argument keeps a backup: the second save moves the first file, with 10
            // coins, to the backup.
            Assert.True(XmlUtils.SaveXmlDocument(Doc("10"), "save.xml", false, true));
            Assert.True(XmlUtils.SaveXmlDocument(Doc("20"), "save.xml", false, true));
            Assert.Equal("20", Coins(XmlUtils.LoadXmlDocumentFromSave("save.xml", false)));

            var path = XmlUtils.XmlDocumentPathFromName("save.xml");
            // A truncated main file makes loading fall back to the backup, and the backup's 10
            // coins are written back over the damaged main file.
            File.WriteAllText(path, "<root coins=");
            Assert.Equal("10", Coins(XmlUtils.LoadXmlDocumentFromSave("save.xml", false)));
            Assert.Contains("coins=\"10\"", File.ReadAllText(path));

            File.Delete(path);
            File.Delete(path + XmlUtils.BackupExt);
            // With neither file present, loading returns null rather than throwing.
            Assert.Null(XmlUtils.LoadXmlDocumentFromSave("save.xml", false));
        }

        [Fact]
        public void EncodedSaveLoadsOnlyWhenDecoding()
        {
            // The third argument encodes the file, so it holds no readable markup and loads only
            // when decoding is asked for.
            Assert.True(XmlUtils.SaveXmlDocument(Doc("5"), "local.xml", true, false));
            Assert.DoesNotContain("<root", File.ReadAllText(XmlUtils.XmlDocumentPathFromName("local.xml")));
            Assert.Equal("5", Coins(XmlUtils.LoadXmlDocumentFromSave("local.xml", true)));
            Assert.Null(XmlUtils.LoadXmlDocumentFromSave("local.xml", false));
            // '<' is not a base-64 character, which is why decoding plain XML fails.
            Assert.Throws<FormatException>(() => LangUtils.StringFromBase64("<root/>"));
        }

        [Fact]
        public void TypedGettersFallBackToDefault()
        {
            var node = XmlUtils.LoadXmlDocumentFromText("<n i='x' f='1.5' b='True' x='1.5' y='-2.25'/>", false).DocumentElement;
            // "x" is not a number, so the default 7 comes back, the same as for a missing
            // attribute.
            Assert.Equal(7, node.GetAttrValue("i", 7));
            Assert.Equal(7, node.GetAttrValue("missing", 7));
            Assert.Equal(1.5f, XmlUtils.GetAttrValue(node, "f", 0f));
            Assert.True(node.GetAttrValue("b", false));
            Assert.False(node.GetAttrValue("i", false));
            // "1.5" does not parse as a TimeDelta, so the default is returned.
            Assert.Equal(TimeDelta.Zero, node.GetAttrValue("f", TimeDelta.Zero));
            var point = XmlUtils.CreateVectorFromNode(node);
            Assert.Equal((1.5f, -2.25f), (point.x, point.y));
        }

        [Fact]
        public void DateAndDurationRoundTripThroughAttributes()
        {
            var elem = new XmlDocument().CreateElement("t");
            var when = new DateTime(2026, 3, 1, 12, 30, 15, DateTimeKind.Utc);
            elem.AddAttrValue("when", when);
            elem.AddAttrValue("delta", TimeDelta.FromSec(90) + TimeDelta.FromMsLong(250));

            Assert.Equal(when, elem.GetAttrValue("when", DateTime.MinValue));
            var delta = elem.GetAttrValue("delta", TimeDelta.Zero);
            // 90 s + 250 ms = 90250 ms; Sec drops the 250 ms and gives 90.
            Assert.Equal(90250, delta.MsLong);
            Assert.Equal(90, delta.Sec);
            Assert.Equal(when.ConvertToUnixTimestamp(), TimeUtils.ConvertFromUnixTimestamp(when.ConvertToUnixTimestamp()).ConvertToUnixTimestamp());
            Assert.Equal("00:01:30", delta.Pretty);
        }
    }
}
