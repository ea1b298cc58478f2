using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using BLL.Archive.Services;
using Dapper;
using ERPWeb.Areas.Archive.Controllers;
using Kendo.Mvc.UI;
using Models.Archive;
using Models.Archive.Resources;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's Archive users' files on the SQL Server replacement, through UsersFilesArchiveController as the site joins it (its
    /// services from BLL, the files under the branch's archive folder): the run's own user makes folders, adds files within
    /// his storage limit, moves, renames, reads, zips and deletes them. Each write runs in a TransactionScope with async flow.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ArchiveUsersFilesTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>Each test's own user, with his own folders, files and storage.</summary>
        private readonly int User = Sql("INSERT INTO SecurityUser (UserName) VALUES (@Run); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run = "uf" + Run });
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "uf-" + Run);

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private UsersFilesArchiveController Open()
        {
            var user = new LoggedUser
            {
                UserCode = User, UserName = "uf" + Run + User, UserPrivileges = Enumerable.Range(6001, 29).ToList(), Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch, ArchiveFolder = "uf-" + Run + "/Archive/", TempArchiveFolder = "uf-" + Run + "/Temp/",
                    ArchiveCompressFolder = "uf-" + Run + "/Compress/" }
            };
            SignedIn.Begin("usersfiles", user, Branch);
            var controller = new UsersFilesArchiveController(new FolderService(), new FileService(), new TageService());
            return SignedIn.Open(controller, new RouteCollection(), new Hosted(HttpContext.Current));
        }

        private string UserFolder => Path.Combine(Root, "Archive", User.ToString("0000000"));

        private int Folder(string name, int? parent = null)
        {
            var answer = Open().SaveFolder(new FolderModel { FolderName = name, ParentID = parent, CreatedBy = User, CreationDate = DateTime.Today }).Result;
            Assert.Equal(true, Field(answer, "Status"));
            return Sql("SELECT FolderCode FROM ArchiveFolder WHERE UserId = @User AND FolderName = @name", new { User, name });
        }

        /// <summary>The upload puts the file in the user's temporary folder first; the save then takes it into the folder.</summary>
        private ActionResult AddFile(int folder, string name, string content, List<TageModel> newTags = null)
        {
            var temp = Path.Combine(Root, "Temp", User.ToString("00000000"));
            Directory.CreateDirectory(temp);
            File.WriteAllText(Path.Combine(temp, name), content);
            return Open().SaveFile(new List<FileModel> { new FileModel { FolderCode = folder, FileName = name, FileDate = DateTime.Today } }, newTags).Result;
        }

        private List<FileModel> Files(int folder) =>
            ((IEnumerable<FileModel>)((DataSourceResult)Assert.IsType<JsonResult>(Open().FolderFiles_Read(new DataSourceRequest { Page = 1, PageSize = 50 },
                new FileSearch { FolderCode = folder })).Data).Data).ToList();

        [Fact]
        public void FoldersAndFilesAreMadeListedMovedRenamedReadAndDeleted_AndTheStorageRatioComesFromTheFiles()
        {
            Sql("INSERT INTO UsersArchiveStorage (UserCode, MaxStorageSize) VALUES (@User, 1)", new { User });
            int top = Folder("Contracts " + Run), sub = Folder("Signed", top);
            Assert.True(Directory.Exists(Path.Combine(UserFolder, sub.ToString())));
            var nodes = (List<TreeViewFolderModel>)Assert.IsType<JsonResult>(Open().UserFolders_Read(new DataSourceRequest(), null, null, top, null)).Data;
            Assert.Equal(new[] { sub }, nodes.Select(n => n.id.Value));
            Assert.Equal("Contracts " + Run + " / Signed", Field(Open().FileDetails(sub), "Detail"));

            var content = new string('x', 104858);
            Assert.Equal(true, Field(AddFile(top, "offer.txt", content), "Status"));
            var file = Assert.Single(Files(top));
            Assert.Equal(104858, file.FileSize);
            var read = Assert.IsType<FileContentResult>(Open().ShowArchiveFile(User, top, "offer.txt").Result);
            Assert.Equal(content, Encoding.UTF8.GetString(read.FileContents));

            // a tenth of the 1 MB limit is taken
            var index = Open();
            index.ProgressDetails();
            Assert.Equal(10.0m, (decimal)index.ViewBag.Ratio);

            // moved into the sub folder, then renamed there
            file.FolderCode = sub;
            Assert.Equal(true, Field(Open().SaveFile(new List<FileModel> { file }, null).Result, "Status"));
            file.FileName = "offer-signed.txt";
            Assert.Equal(true, Field(Open().SaveFile(new List<FileModel> { file }, null).Result, "Status"));
            Assert.Empty(Files(top));
            Assert.Equal("offer-signed.txt", Assert.Single(Files(sub)).FileName);
            Assert.Equal(new[] { "offer-signed.txt" }, Directory.GetFiles(Path.Combine(UserFolder, sub.ToString())).Select(Path.GetFileName));

            var zip = Assert.IsType<FileContentResult>(Open().CompressDirectory(top));
            Assert.Equal("application/zip", zip.ContentType);

            Assert.Equal(true, Field(Open().DeleteFolder(top).Result, "Status"));
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM ArchiveFile WHERE UserId = @User", new { User }));
            Assert.False(Directory.Exists(Path.Combine(UserFolder, sub.ToString())));
        }

        [Fact]
        public void AFileMovedAndRenamedInOneSaveEndsInTheNewFolderUnderItsNewName()
        {
            Sql("INSERT INTO UsersArchiveStorage (UserCode, MaxStorageSize) VALUES (@User, 1)", new { User });
            int from = Folder("From " + Run), to = Folder("To " + Run);
            Assert.Equal(true, Field(AddFile(from, "memo.txt", "memo"), "Status"));
            var file = Assert.Single(Files(from));
            file.FolderCode = to;
            file.FileName = "memo-final.txt";
            Assert.Equal(true, Field(Open().SaveFile(new List<FileModel> { file }, null).Result, "Status"));
            Assert.Empty(Files(from));
            Assert.Equal("memo-final.txt", Assert.Single(Files(to)).FileName);
            Assert.Equal(new[] { "memo-final.txt" }, Directory.GetFiles(Path.Combine(UserFolder, to.ToString())).Select(Path.GetFileName));
        }

        [Fact]
        public void ARefusedSaveWritesNothing_ANameTwiceInAFolderOrAFileBeyondTheUsersStorage()
        {
            int folder = Folder("Refused " + Run);
            Assert.Equal(UsersFilesArchiveRes.FolderNameAlreadyExist, Field(Open().SaveFolder(new FolderModel { FolderName = "Refused " + Run, CreatedBy = User }).Result, "Message"));

            // no limit given to the user yet: nothing is kept, not even the new tag saved before the file in the same scope
            string tag = "uftag" + Run;
            Assert.Equal(UsersFilesArchiveRes.UserHaveNotAnyStorageSize, Field(AddFile(folder, "a.txt", "a", new List<TageModel> { new TageModel { Name = tag } }), "Message"));
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM ArchiveTage WHERE Name = @tag", new { tag }));

            Sql("UPDATE UsersArchiveStorage SET MaxStorageSize = 0.01 WHERE UserCode = @User; IF @@ROWCOUNT = 0 INSERT INTO UsersArchiveStorage (UserCode, MaxStorageSize) VALUES (@User, 0.01)", new { User });
            Assert.Equal(UsersFilesArchiveRes.UserReachedMaxStorageSize, Field(AddFile(folder, "big.txt", new string('b', 20000)), "Message"));
            Assert.Equal(true, Field(AddFile(folder, "a.txt", "a"), "Status"));
            Assert.Equal(UsersFilesArchiveRes.FileNameAlreadyExist, Field(AddFile(folder, "a.txt", "a"), "Message"));
            Assert.Equal(new[] { "a.txt" }, Files(folder).Select(f => f.FileName));
        }
    }
}
