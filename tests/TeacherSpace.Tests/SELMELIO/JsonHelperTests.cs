using System.Collections.Generic;
using System.Data;
using SELMELIO.Utilities;
using Xunit;

namespace TeacherSpace.Tests
{
    /// <summary>JSON the reader and the transfer code write and read back through JsonHelper.</summary>
    public class JsonHelperTests
    {
        public class Mark
        {
            public string ID { get; set; }

            public int PageNum { get; set; }
        }

        [Fact]
        public void ListToJsonAndJsonStringToListRoundTrip()
        {
            var json = new JsonHelper();
            var marks = new List<Mark> { new Mark { ID = "a", PageNum = 3 }, new Mark { ID = "b", PageNum = 7 } };

            List<Mark> back = json.JSONStringToList<Mark>(json.ListToJson(marks));

            Assert.Equal(2, back.Count);
            Assert.Equal("b", back[1].ID);
            Assert.Equal(7, back[1].PageNum);
        }

        [Fact]
        public void EmptyTextGivesDefaultsNotExceptions()
        {
            Assert.Null(JsonHelper.Instance.JsonsDeserialize<Mark>(""));
            Assert.Empty(JsonHelper.Instance.JSONStringToList<Mark>(null));
        }

        [Fact]
        public void EnvelopeDataIsReadThroughJsonHelperItself()
        {
            var envelope = JsonHelper.DeserializeJsonToObject<JsonHelper>("{\"data\":[{\"ID\":\"c1\",\"PageNum\":2}]}");

            var items = JsonHelper.DeserializeJsonToObject<Mark[]>(envelope.data.ToString());

            Assert.Equal("c1", items[0].ID);
        }

        [Fact]
        public void TableToJsonGivesOneObjectPerRow()
        {
            var table = new DataTable();
            table.Columns.Add("tbid");
            table.Columns.Add("state", typeof(int));
            table.Rows.Add("t1", 3);

            Assert.Equal("[{\"tbid\":\"t1\",\"state\":3}]", new JsonHelper().TableToJSON(table));
        }
    }
}
