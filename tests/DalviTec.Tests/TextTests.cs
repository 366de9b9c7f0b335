/*
 * Tests small helpers: MyDateSorter's ordering with numbers compared by value, TxtToJson round
 * trips, sysPubComm's ids and eight-digit strings, and SaveActPwd writing to the program config or
 * the per-user config.
 */
using DalviTec.Domain;
using DalviTec.Models;
using PellaVio.Units;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Xunit;

namespace DalviTec.Tests
{
    public class TextTests
    {
        [Fact]
        public void MyDateSorterOrdersNumbersByValue()
        {
            string[] names = { "file10", "file2", "a1b", "file1", "a1" };
            // Digit runs compare by value, so file2 comes before file10, and a1 before a1b.
            Array.Sort(names, new MyDateSorter());
            Assert.Equal(new[] { "a1", "a1b", "file1", "file2", "file10" }, names);
            string[] stamps = { "scan20261214070000", "scan20261214065959" };
            // Long digit runs are ordered by value too.
            Array.Sort(stamps, new MyDateSorter());
            Assert.Equal("scan20261214065959", stamps[0]);
            // A non-string argument compares as equal.
            Assert.Equal(0, new MyDateSorter().Compare("x", 3));
        }

        [Fact]
        public void TxtToJsonRoundTripsModelsAndLists()
        {
            retMsg msg = TxtToJson.GetModel<retMsg>(TxtToJson.GetJson(new retMsg { RetCode = 2, Msg = "m" }));
            Assert.Equal(2, msg.RetCode);
            Assert.Equal("m", msg.Msg);
            List<tbTplImg> pages = TxtToJson.GetListModel<tbTplImg>(TxtToJson.GetListJson(new List<tbTplImg> { new tbTplImg { PageNo = "1" } }));
            Assert.Equal("1", Assert.Single(pages).PageNo);
            // Parsing "null" into an int throws.
            Assert.ThrowsAny<Exception>(() => TxtToJson.GetModel<int>("null"));
        }

        [Fact]
        public void SysPubCommIdsAndDigits()
        {
            string digits = sysPubComm.Get8Digits();
            Assert.Matches("^[0-9]{8}$", digits);
            byte[] a = Guid.NewGuid().ToByteArray(), b = (byte[])a.Clone();
            // Only the last byte changes; GuidToLongID reads the first eight bytes as an Int64, so
            // the result stays the same.
            b[15] ^= 0xFF;
            Assert.Equal(sysPubComm.GuidToLongID(new Guid(a)), sysPubComm.GuidToLongID(new Guid(b)));
            Assert.Equal(BitConverter.ToInt64(a, 0), sysPubComm.GuidToLongID(new Guid(a)));
        }

        [Fact]
        public void SaveActPwdWritesTheChosenConfig()
        {
            string key = "act" + sysPubComm.Get8Digits();
            // With true the value goes to the program's own config, read back both directly and
            // through AppSetingFun.
            sysPubComm.SaveActPwd(key, "p1", true);
            Assert.Equal("p1", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value);
            Assert.Equal("p1", AppSetingFun.GetAppConfig(key));
            // With false it goes to the per-user config, and the program config keeps p1.
            sysPubComm.SaveActPwd(key, "p2", false);
            // the per-user file is named after the program's assembly
            string userDir = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalviTec_*").Single();
            Assert.Contains($"key=\"{key}\" value=\"p2\"", File.ReadAllText(Directory.GetFiles(userDir, "user.config", SearchOption.AllDirectories).Single()));
            Assert.Equal("p1", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value);
        }
    }
}
