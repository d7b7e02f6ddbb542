using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SELMELIO.SelvaRa.Model;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using Xunit;

namespace TeacherSpace.Tests.Utility
{
    /// <summary>The dictionary lists of the chapter selection (CommonHandle.GetConstData, through LocalDataService) come from the local Constants table.</summary>
    [Collection("LocalDB")]
    public class CommonHandleTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "lanvoto-consts-" + System.Guid.NewGuid().ToString("N"));

        public CommonHandleTests()
        {
            SQLiteHelper.Close();
            SQLiteHelper.DataDirectory = mDir;
        }

        public void Dispose()
        {
            SQLiteHelper.Close();
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void Dictionaries_AreTheConstantsTableByCsid()
        {
            SQLiteHelper.SqliteConn.Insert(new ConstantsModel { CSID = "1009", Code = "2", Name = "数学" });
            SQLiteHelper.SqliteConn.Insert(new ConstantsModel { CSID = "1009", Code = "1", Name = "语文" });
            SQLiteHelper.SqliteConn.Insert(new ConstantsModel { CSID = "CR001", Code = "x", Name = "not a dictionary id" });

            var dict = LocalDataService.Instance().Datas.Single();
            Assert.Equal(1009, dict.ConstId);
            var entries = JsonConvert.DeserializeObject<List<MetaData>>(dict.ConstValue);
            Assert.Equal(new[] { "数学:2", "语文:1" }, entries.Select(m => m.Name + ":" + m.Value).ToArray());
        }
    }
}
