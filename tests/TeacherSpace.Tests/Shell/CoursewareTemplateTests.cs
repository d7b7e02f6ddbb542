using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using Xunit;

namespace TeacherSpace.Tests.Shell
{
    public class CoursewareTemplateTests
    {
        /// <summary>New courseware (HomeViewModel.AddPPT) is a copy of index.pptx from beside the client exe.</summary>
        [Fact]
        public void NewCourseware_FindsAPresentationBesideTheClient()
        {
            using (var package = Package.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "index.pptx"), FileMode.Open, FileAccess.Read))
            {
                var main = package.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument").Single();
                var presentation = package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), main.TargetUri));
                Assert.Equal("application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml", presentation.ContentType);
                Assert.Single(presentation.GetRelationships(), r => r.RelationshipType.EndsWith("/slideMaster"));
            }
        }
    }
}
