using System;
using System.Collections.Generic;
using System.IO;

using UnityAccessBrick.Exceptions;
using UnityAccessBrick.Objects;
using Xunit;

namespace UnityAccessBrick.Tests
{
    /// <summary>
    /// Each job through UnityReader as a caller drives it, on project files written to a temporary folder.
    /// </summary>
    public class UnityReaderTests : IDisposable
    {
        #region Members

        /// <summary>
        /// A Cpu element whose three attributes come back in ProjectInfo as Family "F", PartNumber
        /// "P" and Version "V".
        /// </summary>
        private static readonly string _cpu                            = "<Cpu Family=\"F\" PartNumber=\"P\" Version=\"V\" />";

        /// <summary>
        /// The folder is unique to this instance, so project.xml written by one test never meets
        /// another test's file.
        /// </summary>
        private readonly string _folder                                 = Directory.CreateTempSubdirectory().FullName;
        private readonly UnityReader _reader                            = new UnityReader();

        #endregion

        #region Helpers

        public void Dispose()
        {
            // Removes the folder recursively, together with every project and export file the test
            // wrote.
            Directory.Delete(_folder, true);
        }

        private string WriteFile(string name, string content)
        {
            string _path                                                = Path.Combine(_folder, name);
            File.WriteAllText(_path, content);
            return _path;
        }

        /// <summary>
        /// Always writes to project.xml, so a second call overwrites the first file. The body is
        /// placed directly inside a Project root.
        /// </summary>
        private string WriteProject(string body)
        {
            return WriteFile("project.xml", "<Project>" + body + "</Project>");
        }

        /// <summary>
        /// Retrieves the application, then imports, because import is refused before retrieval.
        /// </summary>
        private void Open(string body)
        {
            _reader.RetrieveApplication();
            _reader.ImportProject(WriteProject(body));
        }

        private void CloseAndRelease()
        {
            _reader.CloseProject();
            _reader.ReleaseApplication();
        }

        /// <summary>
        /// Asserts that the call throws UnityReaderException and returns its ErrorMessage, so each
        /// test can check the exact wording.
        /// </summary>
        private static string ErrorOf(Action call)
        {
            return Assert.Throws<UnityReaderException>(call).ErrorMessage;
        }

        #endregion

        #region Jobs

        [Fact]
        public void ApplicationIsHeldFromRetrieveToRelease()
        {
            // Without a held application, and again once it is released, package information is
            // refused.
            Assert.StartsWith("Cannot retrieve a ", ErrorOf(() => _reader.GetPackageInfo()));
            _reader.RetrieveApplication();
            _reader.ReleaseApplication();

            Assert.StartsWith("Cannot retrieve a ", ErrorOf(() => _reader.GetPackageInfo()));
        }

        [Fact]
        public void GetPackageInfoReportsTheSuiteVersion()
        {
            _reader.RetrieveApplication();

            Assert.Equal(typeof(PSExeLib.PSEConnector).Assembly.GetName().Version.ToString(), _reader.GetPackageInfo().Version);
            _reader.ReleaseApplication();
        }

        [Fact]
        public void ImportedProjectGivesItsCpu()
        {
            Open(_cpu);

            ProjectInfo _info                                           = _reader.GetProjectInfo();
            Assert.Equal(new[] { "F", "P", "V" }, new[] { _info.Family, _info.PartNumber, _info.Version });
            CloseAndRelease();
        }

        [Fact]
        public void DTMScannersAreListedInFileOrder()
        {
            // Three DTMs cover one with a control parameter element, one with no ControlParameter
            // child, and one whose type "99" parses to an undefined enum value.
            Open("<Dtm AliasName=\"A\" DtmId=\"D1\" Id=\"3\" DtmType=\"EPSR_DTMTYPE_DEVICE\"><ControlParameter><x a=\"1\"/></ControlParameter></Dtm>"
                + "<Dtm AliasName=\"B\" DtmId=\"D2\" Id=\"4\" DtmType=\"EPSR_DTMTYPE_GATEWAY\" />"
                + "<Dtm AliasName=\"C\" DtmId=\"D3\" Id=\"5\" DtmType=\"99\"><ControlParameter /></Dtm>");

            List<DTMScannerInfo> _dtms                                  = _reader.GetDTMScannersInfo();
            Assert.Equal(3, _dtms.Count);
            Assert.Equal(("A", "D1", 3, eDTMType.DTMTYPE_DEVICE, "<x a=\"1\" />"), (_dtms[0].AliasName, _dtms[0].DtmId, _dtms[0].Id, _dtms[0].DTMType, _dtms[0].GetCtrlParamXML));

            // No control parameters gives "", an unmapped type DTMTYPE_UNKNOWN.
            Assert.Equal(("B", eDTMType.DTMTYPE_GATEWAY, ""), (_dtms[1].AliasName, _dtms[1].DTMType, _dtms[1].GetCtrlParamXML));
            Assert.Equal(("C", eDTMType.DTMTYPE_UNKNOWN), (_dtms[2].AliasName, _dtms[2].DTMType));
            CloseAndRelease();
        }

        [Fact]
        public void ExportedProjectImportsAgain()
        {
            Open(_cpu);
            string _exported                                            = Path.Combine(_folder, "exported.xml");
            _reader.ExportProject(_exported);
            _reader.CloseProject();

            // The same held application imports the exported file again without being retrieved
            // anew.
            _reader.ImportProject(_exported);
            ProjectInfo _info                                           = _reader.GetProjectInfo();
            Assert.Equal(new[] { "F", "P", "V" }, new[] { _info.Family, _info.PartNumber, _info.Version });
            CloseAndRelease();
        }

        [Fact]
        public void CloseProjectLetsAnotherProjectBeImported()
        {
            Open(_cpu);
            _reader.CloseProject();
            // A second close with no project open is accepted without error.
            _reader.CloseProject();

            _reader.ImportProject(WriteProject(_cpu));
            CloseAndRelease();
        }

        #endregion

        #region Error paths

        [Fact]
        public void ImportProjectRejectsBadPathsAndFiles()
        {
            _reader.RetrieveApplication();
            string _missing                                             = Path.Combine(_folder, "missing.xml");

            Assert.Equal("File path is invalid (empty)", ErrorOf(() => _reader.ImportProject("")));
            Assert.Equal("File path does not exist (" + _missing + ")", ErrorOf(() => _reader.ImportProject(_missing)));
            Assert.StartsWith("Cannot import the project [", ErrorOf(() => _reader.ImportProject(WriteFile("other.xml", "<Other />"))));
            Assert.StartsWith("Cannot import the project [", ErrorOf(() => _reader.ImportProject(WriteFile("text.xml", "not xml"))));

            _reader.ImportProject(WriteProject(_cpu));
            // Only one project may be open, so a second import is refused until CloseProject runs.
            Assert.Equal("Cannot import a project, another project is already open", ErrorOf(() => _reader.ImportProject(WriteProject(_cpu))));
            CloseAndRelease();
        }

        [Fact]
        public void ProjectWithoutCpuOrDtmsReportsThem()
        {
            Open("");

            // Open("") gives an empty Project element. A missing CPU is an error, while a missing
            // DTM list gives an empty list.
            Assert.Equal("Cannot get project information, no CPU is present in the project", ErrorOf(() => _reader.GetProjectInfo()));
            Assert.Empty(_reader.GetDTMScannersInfo());
            CloseAndRelease();
        }

        [Fact]
        public void CallsOutOfOrderAreRefused()
        {
            _reader.RetrieveApplication();
            Assert.StartsWith("Cannot get the project interface", ErrorOf(() => _reader.ExportProject(Path.Combine(_folder, "exported.xml"))));

            _reader.ImportProject(WriteProject(_cpu));

            // The refused release leaves everything open, so CloseAndRelease can still close and
            // release afterwards.
            Assert.Equal("Application cannot be released, the project is not closed", ErrorOf(() => _reader.ReleaseApplication()));
            CloseAndRelease();
        }

        #endregion
    }
}
