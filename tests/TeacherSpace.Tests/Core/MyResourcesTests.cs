using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lanvoto.core.Comparer;
using lanvoto.core.ViewModel;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using Xunit;

namespace TeacherSpace.Tests.Core
{
    /// <summary>The "my resources" list: read from the local database, sorted, filtered by type and paged.</summary>
    public class MyResourcesTests : IDisposable
    {
        private readonly string mDir;

        public MyResourcesTests()
        {
            mDir = Path.Combine(Path.GetTempPath(), "core-myres-" + Guid.NewGuid().ToString("N"));
            SQLiteHelper.DataDirectory = mDir;
        }

        public void Dispose()
        {
            SQLiteHelper.Close();
            if (Directory.Exists(mDir))
            {
                Directory.Delete(mDir, true);
            }
        }

        private static UserResourceModel Res(string chapterId, string bookId, string name, string opTime)
        {
            return new UserResourceModel { chapterId = chapterId, bookId = bookId, chapterName = name, op_time = opTime, operation = "1" };
        }

        private static void Store(int count)
        {
            var da = new UserResourceDataAccess();
            for (int i = 1; i <= count; i++)
            {
                da.WriteUserResInfo(Res("c" + i, i % 2 == 0 ? "tbEven" : "tbOdd", "name" + i.ToString("D2"), "2024/01/" + i.ToString("D2") + " 08:00:00"));
            }
        }

        [Fact]
        public void StoredList_IsPagedNewestFirst()
        {
            Store(23);
            var vm = new MyResesViewModel();

            vm.SetData(new UserResourceDataAccess().GetMyUserResources());

            Assert.Equal(23, vm.TotalCount);
            Assert.Equal(3, vm.TotalPages);
            Assert.Equal(1, vm.CurrIndex);
            Assert.Equal(new[] { "c23", "c22", "c21", "c20", "c19", "c18", "c17", "c16", "c15", "c14" }, vm.PagedCollection.Select(r => r.chapterId));

            vm.CurrIndex = 3;
            Assert.Equal(new[] { "c3", "c2", "c1" }, vm.PagedCollection.Select(r => r.chapterId));
        }

        [Fact]
        public void PageIndex_IsKeptInsideThePages()
        {
            Store(5);
            var vm = new MyResesViewModel();
            vm.SetData(new UserResourceDataAccess().GetMyUserResources());

            vm.CurrIndex = 9;
            Assert.Equal(1, vm.CurrIndex);
            vm.CurrIndex = 0;
            Assert.Equal(5, vm.PagedCollection.Count);

            vm.SetData(new List<UserResourceModel>());
            Assert.Equal(0, vm.TotalPages);
            Assert.Empty(vm.PagedCollection);
        }

        [Fact]
        public void BookList_SortedByNameOrTime()
        {
            Store(6);
            var da = new UserResourceDataAccess();

            Assert.Equal(new[] { "name02", "name04", "name06" }, da.GetMyUserResources("tbEven", 1, false).Select(r => r.chapterName));
            Assert.Equal(new[] { "c6", "c4", "c2" }, da.GetMyUserResources("tbEven", 0, true).Select(r => r.chapterId));
        }

        [Fact]
        public void TypeFilter_KeepsResourcesOfTheTypesBooks_AllKeepsEverything()
        {
            Store(7);
            var all = new UserResourceDataAccess().GetMyUserResources();
            var vm = new MyResesViewModel();

            vm.SetData(MyResesViewModel.FilterByBooks(all, new HashSet<string> { "tbOdd" }));
            Assert.Equal(4, vm.TotalCount);
            Assert.All(vm.PagedCollection, r => Assert.Equal("tbOdd", r.bookId));

            vm.SetData(MyResesViewModel.FilterByBooks(all, null));
            Assert.Equal(7, vm.TotalCount);
        }

        [Fact]
        public void CheckedResources_AreTakenFromAllPages()
        {
            Store(12);
            var vm = new MyResesViewModel();
            vm.SetData(new UserResourceDataAccess().GetMyUserResources());
            vm.PagedCollection[0].IsChecked = true;
            vm.CurrIndex = 2;
            vm.PagedCollection[1].IsChecked = true;

            Assert.Equal(new[] { "c12", "c1" }, vm.CheckedUserResources.Select(r => r.chapterId));
        }

        [Fact]
        public void UserResourceComparer_SamePathIsOneResource()
        {
            var list = new[]
            {
                new UserResourceModel { ID = "a", path = @"d:\res\1.pdf" },
                new UserResourceModel { ID = "b", path = @"d:\res\1.pdf" },
                new UserResourceModel { ID = "c", path = @"d:\res\2.pdf" },
                new UserResourceModel { ID = "d" },
                new UserResourceModel { ID = "e" }
            };

            Assert.Equal(new[] { "a", "c", "d" }, list.Distinct(new UserResourceComparer()).Select(r => r.ID));
        }
    }
}
