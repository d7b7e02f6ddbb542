using Newtonsoft.Json.Linq;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Application.Model;
using WELDEDEX.TeacherSpace.Application.WebSocketData;
using Xunit;

namespace TeacherSpace.Tests.Application
{
    public class ProtocolTests
    {
        [Fact]
        public void PipeCommands_AreOneJsonLineWithTheCommandInside()
        {
            // to the textbook plug-in, on the pipe of the plug-in that serves the book's address
            Assert.Equal("weldedex.pelromex.18888", PelroMexFactory.CreatReader("WELDEDEX-LANTEVAN://open?id=b1").PipeName);
            var line = new ImportBookCmd { BookUrl = "WELDEDEX-LANTEVAN://open?id=b1", BookFile = "b1.tzip" }.ToMsgDataStr();
            Assert.DoesNotContain("\n", line);
            var message = JObject.Parse(line);
            Assert.Equal("IMPORT", (string)message["Command"]);
            Assert.Equal("b1.tzip", (string)JObject.Parse((string)message["Data"])["BookFile"]);

            // from the plug-in: its import progress
            var progress = BookInfoCommand.ToCommand<ImportProgressCmd>(
                @"{""Command"":""IMPORT_PACKPROGRESS"",""Data"":""{\""BookID\"":\""b1\"",\""Progress\"":100,\""Success\"":true}""}");
            Assert.Equal("b1", progress.BookID);
            Assert.Equal(100, progress.Progress);
        }

        [Theory]
        [InlineData(@"{""Command"":""UNKNOWN"",""Data"":""{}""}")]
        [InlineData("not json")]
        public void PipeCommands_UnknownOrBroken_AreDropped(string line)
        {
            Assert.Null(BookInfoCommand.ToCommand(line));
        }

        [Fact]
        public void PhoneMessages_ParseToTheirActionsAndRepliesUseTheSameForm()
        {
            var pen = ActionBase.ToAction<ActionPenBrush>(@"{""action"":""penBrush"",""data"":""{\""status\"":\""move\"",\""x\"":1.5,\""y\"":2}""}");
            Assert.Equal("move", pen.Status);
            Assert.Equal(1.5, pen.X);

            var reply = JObject.Parse(new ActionSyncCourse { PPTIndex = 2 }.ToActionStr());
            Assert.Equal("syncCourse", (string)reply["action"]);
            Assert.Equal(2, (int)JObject.Parse((string)reply["data"])["pptIndex"]);
        }

        [Theory]
        [InlineData("penUndo")]
        [InlineData("penRedo")]
        public void PhoneUndoRedo_AreParsed(string action)
        {
            Assert.Equal(action, ActionBase.ToAction("{\"action\":\"" + action + "\"}").Action);
        }

        [Theory]
        [InlineData("{\"action\":\"dance\"}")]
        [InlineData("not json")]
        [InlineData("null")]
        public void PhoneMessages_UnknownOrBroken_AreDropped(string message)
        {
            Assert.Null(ActionBase.ToAction(message));
        }
    }
}
