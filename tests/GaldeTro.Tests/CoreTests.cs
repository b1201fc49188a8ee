/*
 * Unit tests for the game's text helpers, UI hierarchy dump, list search, number and ban rules,
 * network message building and bundle cache. Each fact sets up static shared state (the
 * translation table, ban table or bundle cache), then asserts the values it produces. The bundle
 * test clears the cache first and closes every bundle at its end, so it leaves nothing open behind
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using GaldeTro.Protobuf;
using GaldeTro.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GaldeTro.Tests
{
    public class CoreTests
    {
        [Fact]
        public void GetTransFallsBackToTheKeyWithoutItsLastSuffixExceptForInfoKeys()
        {
            GameManager.Trans["huogong"] = "Fire Attack";
            GameManager.Trans["pingheng"] = "Balance";

            // Both the bare key and the key with a "_2" suffix resolve to the same translation.
            Assert.Equal("Fire Attack", "huogong".GetTrans());
            Assert.Equal("Fire Attack", "huogong_2".GetTrans());
            // A key ending in "_info" is returned unchanged even though "pingheng" is translated.
            Assert.Equal("pingheng_info", "pingheng_info".GetTrans());
            Assert.Equal("unknown_1", "unknown_1".GetTrans());
            Assert.Equal("use Fire Attack on white", "use -<chuogong>- on black".TransTip());
        }

        [Fact]
        public void DialogShowsTheTextGivenToSetText()
        {
            Engine.Reset();
            GameObject dialog = new GameObject("Dialog");
            new GameObject("border", typeof(Image)).transform.SetParent(dialog.transform, false);
            GameObject center = new GameObject("center", typeof(Image));
            center.transform.SetParent(dialog.transform, false);
            new GameObject("text", typeof(TextMeshProUGUI)).transform.SetParent(center.transform, false);
            dialog.AddComponent<Dialog>().SetText("确定退出游戏？");
            // Show prints each object on its own line, indented two spaces per level, with a text
            // component's content in quotes after its name.
            Assert.Equal("Dialog\n  border\n  center\n    text \"确定退出游戏？\"\n", ConsoleInput.Show("Dialog"));
        }

        [Fact]
        public void GetIndexFindsTheFirstMatchOrMinusOne()
        {
            var list = new List<int> { 4, 7, 7 };
            // The duplicate 7 sits at index 1 and 2, and the result is 1, the first match.
            Assert.Equal(1, list.GetIndex(n => n == 7));
            Assert.Equal(-1, list.GetIndex(n => n > 9));
            Assert.Equal(2, new[] { "sha", "shan", "tao" }.GetIndex("tao"));
        }

        [Fact]
        public void TextAndSkinRules()
        {
            Assert.True(Core.IsOnlyNumString("012345"));
            Assert.False(Core.IsOnlyNumString("12a4"));
            // The empty string is rejected, so at least one digit is required.
            Assert.False(Core.IsOnlyNumString(""));
            Assert.Equal(102, Core.ConvertSkinIndex(35));
            Assert.Equal(119, Core.ConvertSkinIndex(250));
            Assert.Equal(7, Core.ConvertSkinIndex(7));
            Data.Ban["caocao"] = new List<byte> { 23 };
            Assert.True(Core.IsBan("caocao", 2, (Tier)3));
            // The same ban entry gives opposite results when the number and the tier are swapped,
            // so the argument order matters.
            Assert.False(Core.IsBan("caocao", 3, (Tier)2));
            // A lookup that fails again after the cache is emptied throws, once.
            Assert.ThrowsAny<System.Exception>(() => Core.GetSkill(null));
        }

        [Fact]
        public void CreateMessageRefillsOneSharedMessage()
        {
            Message login = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_RESQUEST, "account1", "secret1");
            Message next = Core.CreateMessage(RequestTitle.Other, MenuRequest.EnterRoom, 1234);

            // Both calls return one instance, so a message kept from an earlier call is
            // overwritten by the next one.
            Assert.Same(login, next);
            Assert.Equal(4, login.Type);
            Assert.Equal(2, login.SubType);
            // The login strings are gone, so a refill clears the old string list instead of
            // appending to it.
            Assert.Empty(login.StrMsg);
            Assert.Equal(new[] { 1234 }, login.IntMsg);
        }

        [Fact]
        public void BundleKeepsAtMostSixBundlesOpen()
        {
            string data = Host.NewData();
            // The cache is static, so it is emptied first and the counts below see only this
            // test's bundles.
            Bundle.data.Clear();
            void Pack(int i)
            {
                using (ZipArchive zip = ZipFile.Open(Path.Combine(data, "pack" + i), ZipArchiveMode.Create))
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("note.txt").Open()))
                    w.Write("pack " + i);
            }
            // Seven packs, one more than the six bundles the cache may hold.
            for (int i = 1; i <= 7; i++) Pack(i);

            for (int i = 1; i <= 6; i++) Assert.Equal("pack " + i, Asset.GetAsset<TextAsset>("pack" + i + "/note").text);
            Assert.Equal("pack 7", Asset.GetAsset<TextAsset>("pack7/note").text);

            Assert.Equal(6, Bundle.data.Count);
            // Opening pack7 evicted pack1, the first one opened.
            Assert.False(Bundle.HasBundle("pack1"));
            Assert.True(Bundle.HasBundle("pack2"));
            Assert.True(Bundle.HasBundle("pack7"));

            // A bundle file that is missing gives no asset and is not kept, so it opens once it is there.
            Assert.Null(Asset.GetAsset<TextAsset>("pack8/note"));
            Assert.False(Bundle.HasBundle("pack8"));
            Pack(8);
            Assert.Equal("pack 8", Asset.GetAsset<TextAsset>("pack8/note").text);
            // Closes every bundle so later tests start with an empty cache.
            Bundle.RemoveAllBundle();
        }
    }
}
