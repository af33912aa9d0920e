/*
 * Wraps a Unity Pro server COM session: it obtains the application object, imports a project file
 * into it, reads package, CPU and DTM data back as plain objects, and can export the project. Two
 * fields carry all state: _application, set by RetrieveApplication and cleared by
 * ReleaseApplication, and _project, set by ImportProject and cleared by CloseProject. Calls must
 * follow that order: RetrieveApplication, ImportProject, then queries or export, then CloseProject
 * and ReleaseApplication. Guard methods throw UnityReaderException when a needed field is null,
 * and COM objects fetched along the way are released with Marshal.FinalReleaseComObject once their
 * values are copied out.
 */
using System;
using UnityProServer;
using PSExeLib;
using PSRDtmLib;
using System.IO;
using System.Collections;

using System.Runtime.InteropServices;
using System.Collections.Generic;

using UnityAccessBrick.Exceptions;
using UnityAccessBrick.Objects;

namespace UnityAccessBrick
{
    public class UnityReader
    {
        #region Members

        /// <summary>
        /// COM application handle; null until RetrieveApplication succeeds and again after
        /// ReleaseApplication, a state that CheckApplication turns into an exception.
        /// </summary>
        private IApplication _application                               = null;
        /// <summary>
        /// Project taken from the application by ImportProject; while it is non-null this reader
        /// treats a project as open, and ReleaseApplication refuses to run.
        /// </summary>
        private IProject _project                                       = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Connects to nothing, so RetrieveApplication must be called before any other public
        /// method.
        /// </summary>
        public UnityReader()
        {

        }

        #endregion

        #region Public methods


        /// <summary>
        /// Creates a PSEConnector and asks it for the application; any failure is rethrown as
        /// UnityReaderException with the inner message appended, and the final CheckApplication
        /// also throws if the connector returned null.
        /// </summary>
        public void RetrieveApplication()
        {
            try
            {
                PSEConnector _pseConnector                              = new PSEConnector();
                _application                                            = _pseConnector.GetApplication();
            }
            catch (Exception _exception)
            {
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot retrieve a Unity Pro application, make sure Unity Pro is correctly installed [" + _exception.Message + "]");    
            }

            CheckApplication();
        }

        /// <summary>
        /// Needs only the application, not a project, so it can run right after RetrieveApplication
        /// and before ImportProject.
        /// </summary>
        public PackageInfo GetPackageInfo()
        {

            CheckApplication();

            PackageInfo _packageInfo                                    = new PackageInfo();
            _packageInfo.Version                                        = _application.Version; 

            return _packageInfo;
        }

        /// <summary>
        /// Validates the path before testing for an open project, so a bad path is reported first;
        /// the import is refused whenever IsProjectOpen is nonzero, and any import failure is
        /// rethrown with the inner message.
        /// </summary>
        public void ImportProject(string projectPath)
        {
            CheckApplication();
            CheckFilePath(projectPath);

            // Check if another project is already open
            if (_application.IsProjectOpen != 0)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot import a project, another project is already open");

            try
            {
                _application.ImportProject(projectPath);
            }
            catch (Exception _exception)
            {
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot import the project [" + _exception.Message + "]");    
            }

            // Index 0 is taken as the imported project, since the check above ensured no other
            // project was open before the import.
            _project                                                    = _application.get_Project(0);

            CheckProject();
        }

        /// <summary>
        /// Requires both the cached _project and the application reporting an open project; either
        /// missing raises UnityReaderException before Export is tried.
        /// </summary>
        public void ExportProject(string exportedProjectPath)
        {
            CheckApplication();
            CheckProject();

            // Check if a project is open
            if (_application.IsProjectOpen == 0)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot export the project, no project is open");

            try
            {
                _project.Export(exportedProjectPath, 0);
            }
            catch (Exception _exception)
            {
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot export the project [" + _exception.Message + "]");    
            }
        }

        /// <summary>
        /// Reads family, part number and version from the configuration's CPU; a null configuration
        /// or CPU raises UnityReaderException, and on success both wrappers are released after
        /// copying, so the returned ProjectInfo holds only strings.
        /// </summary>
        public ProjectInfo GetProjectInfo()
        {
            CheckApplication();
            CheckProject();

            // Get the project configuration
            IConfiguration _configuration                               = _project.Configuration;
            if (_configuration == null)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot get project information, the project configuration is empty");

            // Get the CPU information out of project configuration
            ICpu _projectCPU                                            = _configuration.Cpu;
            if(_projectCPU == null)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot get project information, no CPU is present in the project");
                
            // Store project information
            ProjectInfo _prjInfo                                        = new ProjectInfo();
            _prjInfo.Family                                             = _projectCPU.Family;
            _prjInfo.PartNumber                                         = _projectCPU.PartNumber;
            _prjInfo.Version                                            = _projectCPU.Version;

            // Clean COM object manually
            Marshal.FinalReleaseComObject(_projectCPU);
            Marshal.FinalReleaseComObject(_configuration);

            return _prjInfo;
        }

        /// <summary>
        /// Builds one DTMScannerInfo per entry of the project's DTM collection, in enumeration
        /// order; an empty collection yields an empty list, and the application and project checks
        /// happen inside GetFDTDTMRoot.
        /// </summary>
        public List<DTMScannerInfo> GetDTMScannersInfo()
        {
            // Result List
            List<DTMScannerInfo> _retDTMInfo                            = new List<DTMScannerInfo>();

            // Get the DTM root
            IPServerDtmRoot _dtmRoot                                    = GetFDTDTMRoot();

            // Get the DTM collection
            object _dtmCollection                                       = null;
            // Dtms fills the collection through a ref object parameter, hence the null preset and
            // the null test that follows.
            _dtmRoot.Dtms(ref _dtmCollection);

            // Check the DTM collection
            if(_dtmCollection == null)
                throw new UnityReaderException("Cannot get the DTM list from the application");
            

            // Cast to a FDTDTM Collection
            IPServerDtms _serverDTMCollection                           = (IPServerDtms)_dtmCollection;

            // Cast ok ?
            if(_serverDTMCollection == null)
                throw new UnityReaderException("Cannot get the DTM list (cast error) from the application");

            // Lenght of the collection > 0 ?
            if(_serverDTMCollection.Count <= 0)
                return _retDTMInfo;

            // Get a enumerator
            IEnumerator _enumerator                                     = _serverDTMCollection.GetEnumerator();
            IPServerDtm _dtm                                            = null;

            // Runs Count times and advances the enumerator once per pass, so the number of entries
            // read is bounded by Count.
            for (int i = 0; i < _serverDTMCollection.Count; i++)
            {
                _enumerator.MoveNext();
                _dtm                                                    = (IPServerDtm)_enumerator.Current;

                DTMScannerInfo _dtmInfo                                 = new DTMScannerInfo();

                _dtmInfo.AliasName                                      = _dtm.AliasName;
                _dtmInfo.DtmId                                          = _dtm.DtmId;
                _dtmInfo.Id                                             = _dtm.Id;
                // Unity's DTM type is mapped to eDTMType; values without a matching case become
                // DTMTYPE_UNKNOWN.
                _dtmInfo.DTMType                                        = ConvertDTMType(_dtm.DtmType);

                string _xmlParam                                        = "";
                bool _dtmInvalid                                        = false;
                // A failure reading the control parameters is not fatal: the entry keeps an empty
                // XML string and is still added to the list.
                try
                {
                    _dtm.GetControlParameter(ref _xmlParam, ref _dtmInvalid);
                }
                catch (System.Exception)
                {
                    _xmlParam                                           = "";
                }
                _dtmInfo.GetCtrlParamXML                                = _xmlParam;

                // Every field has already been copied into managed values, so releasing the DTM
                // wrapper below leaves the list with no COM references.
                _retDTMInfo.Add(_dtmInfo);

                // Clean COM object manually
                Marshal.FinalReleaseComObject(_dtm);
                _dtm                                                    = null;
            }

            // Clean COM object manually
            Marshal.FinalReleaseComObject(_serverDTMCollection);
            // The root came from GetFDTDTMRoot, which hands ownership to this method, so it is
            // released here.
            Marshal.FinalReleaseComObject(_dtmRoot);
            _dtmRoot                                                    = null; 
            
            return _retDTMInfo;
        }

        /// <summary>
        /// Releases the cached project wrapper first, then closes the project in the application if
        /// it reports one open; with no cached project nothing happens, even if the application has
        /// a project open.
        /// </summary>
        public void CloseProject()
        {
            CheckApplication();

            if (_project != null)
            {
                // Clean COM object manually
                Marshal.FinalReleaseComObject(_project);
                _project                                                = null;

                // Check if a project is opened on the application
                if (_application.IsProjectOpen != 0)
                {
                    // Close the project
                    _application.ProjectClose();

                    // Trashes the project
                    _project                                            = null;
                }
            }
        }

        /// <summary>
        /// Throws while a project is still cached, so CloseProject must come first; calling it
        /// twice, or before RetrieveApplication, does nothing because of the null test.
        /// </summary>
        public void ReleaseApplication()
        {
            if (_project != null)
                throw new UnityReaderException("Application cannot be released, the project is not closed");

            if (_application != null)
            {
                // Clean COM object manually
                Marshal.FinalReleaseComObject(_application);
                _application                                            = null;
            }
        }


        #endregion

        #region Private methods


        /// <summary>
        /// Shared guard used by every public method except ReleaseApplication, directly or through
        /// GetFDTDTMRoot; the handle is null when RetrieveApplication was never called or
        /// ReleaseApplication has run.
        /// </summary>
        private void CheckApplication()
        {
            if (_application == null)
                throw new UnityReaderException("Cannot retrieve a Unity Pro application, make sure Unity Pro is correctly installed");            
        }

        /// <summary>
        /// Rejects, in order, an empty path, a path the FileInfo constructor cannot parse, and a
        /// path naming no existing file; a directory path also fails, since FileInfo.Exists is
        /// false for directories.
        /// </summary>
        private void CheckFilePath(string filePath)
        {
            if (filePath.Length <= 0)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("File path is invalid (empty)");            

            FileInfo _fileInfo                                          = null;

            try
            {
                _fileInfo                                               = new FileInfo(filePath);
            }
            catch (Exception _exception)
            {
                throw new UnityAccessBrick.Exceptions.UnityReaderException("File path is invalid or does not exist (" + filePath + ") [" + _exception.Message + "]");            
            }

            if (_fileInfo.Exists == false)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("File path does not exist (" + filePath + ")");            
        }

        private void CheckProject()
        {
            if (_project == null)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot get the project interface, make sure the project has been correctly opened");   
        }

        /// <summary>
        /// Casts the project to PSRDtmLib.IProject3, the interface that exposes DTMRoot, and
        /// returns that root as IPServerDtmRoot; the caller owns the returned root and must release
        /// it.
        /// </summary>
        private IPServerDtmRoot GetFDTDTMRoot()
        {
            CheckApplication();
            CheckProject();

            // Cast the project to IProject3 interface (gives access to the DTM root)
            PSRDtmLib.IProject3 _project3                               = (PSRDtmLib.IProject3)_project;
            if(_project3 == null)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot get the IProject3 interface");

            if(_project3.DTMRoot == null)
                throw new UnityAccessBrick.Exceptions.UnityReaderException("Cannot get the FDTDTM Root object");   
             
            return (IPServerDtmRoot)_project3.DTMRoot;
        }

        /// <summary>
        /// Matches the two enums case by case by name, not by numeric value, so their orders may
        /// differ; for example EPSR_DTMTYPE_GATEWAY gives DTMTYPE_GATEWAY, and any value without a
        /// case gives DTMTYPE_UNKNOWN.
        /// </summary>
        private Objects.eDTMType ConvertDTMType(UnityProServer.epsrDtmType dtmType)
        {
            switch(dtmType)
            {
                case UnityProServer.epsrDtmType.EPSR_DTMTYPE_BLOCK              :   return Objects.eDTMType.DTMTYPE_BLOCK;
                case UnityProServer.epsrDtmType.EPSR_DTMTYPE_COMMUNICATION      :   return Objects.eDTMType.DTMTYPE_COMMUNICATION;
                case UnityProServer.epsrDtmType.EPSR_DTMTYPE_DEVICE             :   return Objects.eDTMType.DTMTYPE_DEVICE;
                case UnityProServer.epsrDtmType.EPSR_DTMTYPE_GATEWAY            :   return Objects.eDTMType.DTMTYPE_GATEWAY;
                case UnityProServer.epsrDtmType.EPSR_DTMTYPE_MODULE             :   return Objects.eDTMType.DTMTYPE_MODULE;
                default                                                         :   return Objects.eDTMType.DTMTYPE_UNKNOWN;
            }
        }

        #endregion
    }
}
