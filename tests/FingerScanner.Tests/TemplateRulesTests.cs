/*
 * Checks three rules beneath the sync jobs. These are how template file names are parsed, how
 * MoveTemplate moves files between a reader's folders, and how the exclusion list is read from
 * configuration. TemplateExclusion keeps its list in a shared static, so each test sets it to null
 * before reading and resets it afterward.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.PPService;
using Xunit;

namespace FingerScanner.Tests
{
    /// <summary>
    /// The template folder rules the sync jobs rest on.
    /// </summary>
    public class TemplateRulesTests
    {
        [Fact]
        public void FolderTemplateParsesIdAndFingerFromNamesOfTheFormatOnlyAndFiltersById()
        {
            using (var ws = new Workspace())
            {
                string folder = Path.Combine(ws.Root, "export");
                Directory.CreateDirectory(folder);
                // Only the exact form <id>_<finger>.pklite is expected to parse. The ".pklite2"
                // and ".tem" files are ignored, which leaves three templates.
                foreach (var name in new[] { "1001_1.pklite", "1001_2.pklite", "1002_6.pklite", "1003_1.pklite2", "1004_1.tem" })
                    File.WriteAllText(Path.Combine(folder, name), "x");

                var all = FolderTemplate.GetFolderTemplateList(folder, ".pklite", BioType.MaSigmaFPTemplate);
                // Passing a template as a filter keeps only id 1001, which gives fingers 1 and 2.
                var one = FolderTemplate.GetFolderTemplateList(folder, ".pklite", BioType.MaSigmaFPTemplate, new Template { TemplateId = 1001 });

                Assert.Equal(new[] { "1001_1", "1001_2", "1002_6" }, all.Select(t => t.TemplateId + "_" + t.FingerIndex).OrderBy(n => n));
                Assert.All(all, t => Assert.Equal(BioType.MaSigmaFPTemplate, t.BioDataType));
                Assert.Equal(new[] { 1, 2 }, one.Select(t => t.FingerIndex).OrderBy(i => i));
            }
        }

        [Fact]
        public void MoveTemplateMovesBetweenFoldersOverwritingAndSkipsMissingFiles()
        {
            using (var ws = new Workspace())
            {
                // This creates reader 5's folders so that the Export, Disabled and Failed paths
                // exist before the files are written.
                Paths.CreateDirectory("5");
                File.WriteAllText(Paths.Export("5") + "1_1.tem", "new");
                // A stale "old" file in Disabled shows that the move overwrites the target file.
                File.WriteAllText(Paths.Disabled("5") + "1_1.tem", "old");
                // Template 2 has no file in any folder, so every move must skip it without
                // failing.
                var list = new List<Template> { new Template { TemplateId = 1, FingerIndex = 1 }, new Template { TemplateId = 2, FingerIndex = 1 } };

                new MoveTemplate().ExportToDisabled(list, "5", ".tem");
                Assert.Equal("new", File.ReadAllText(Paths.Disabled("5") + "1_1.tem"));
                Assert.False(File.Exists(Paths.Export("5") + "1_1.tem"));

                // The file is moved into Failed by hand so that FailedToExport has a file to bring
                // back to Export.
                File.Move(Paths.Disabled("5") + "1_1.tem", Paths.Failed("5") + "1_1.tem");
                new MoveTemplate().FailedToExport(list, "5", ".tem");
                Assert.True(File.Exists(Paths.Export("5") + "1_1.tem"));
                new MoveTemplate().ExportToFailed(list, "5", ".tem");
                Assert.True(File.Exists(Paths.Failed("5") + "1_1.tem"));
            }
        }

        [Fact]
        public void ExclusionListSkipsBlanksAndBadIds()
        {
            using (var ws = new Workspace())
            {
                // In "5, ,7,", the blank entry and the trailing empty entry are skipped, which
                // gives [5, 7].
                ws.Set(AppconfigKeys.PPExclusionList, "5, ,7,");
                // Setting the list to null makes IsExist load it again from the new configuration
                // value.
                TemplateExclusion.List = null;
                Assert.True(TemplateExclusion.IsExist(7));
                Assert.Equal(new uint[] { 5, 7 }, TemplateExclusion.List);

                // "x" is not a valid uint, so it is dropped, and the list is again [5, 7].
                ws.Set(AppconfigKeys.PPExclusionList, "5,x,7");
                TemplateExclusion.List = null;
                TemplateExclusion.GetList();
                Assert.Equal(new uint[] { 5, 7 }, TemplateExclusion.List);
                // The shared list is cleared so that later tests load their own configuration.
                TemplateExclusion.List = null;
            }
        }
    }
}
