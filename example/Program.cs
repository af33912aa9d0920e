/*
 * Command-line driver that takes a project file and an export path. It prints the suite version,
 * the project's CPU and each DTM, then exports, closes the project and releases the application.
 * Any UnityReaderException ends the run with its message and exit code 1.
 */
using System;

using UnityAccessBrick.Exceptions;
using UnityAccessBrick.Objects;

namespace UnityAccessBrick.Example
{
    /// <summary>
    /// Runs every job of UnityReader on a project file and exports the project to a second path.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Both paths are needed. With fewer than two arguments nothing is opened and the exit
            // code is 1.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Example <project file> <export path>");
                return 1;
            }

            UnityReader _reader                                         = new UnityReader();
            try
            {
                // The application has to be retrieved first, since GetPackageInfo and every
                // project job are refused without it.
                _reader.RetrieveApplication();
                Console.WriteLine("Suite version: " + _reader.GetPackageInfo().Version);

                _reader.ImportProject(args[0]);
                ProjectInfo _projectInfo                                = _reader.GetProjectInfo();
                Console.WriteLine("CPU: " + _projectInfo.Family + ", " + _projectInfo.PartNumber + ", " + _projectInfo.Version);

                foreach (DTMScannerInfo _dtmInfo in _reader.GetDTMScannersInfo())
                    Console.WriteLine("DTM: " + _dtmInfo.AliasName + ", " + _dtmInfo.DtmId + ", " + _dtmInfo.Id + ", " + _dtmInfo.DTMType + ", " + _dtmInfo.GetCtrlParamXML);

                _reader.ExportProject(args[1]);
                // Close comes before release because ReleaseApplication refuses while a project is
                // still open.
                _reader.CloseProject();
                _reader.ReleaseApplication();
            }
            catch (UnityReaderException _exception)
            {
                Console.Error.WriteLine(_exception.ErrorMessage);
                return 1;
            }

            Console.WriteLine("Exported to " + args[1]);
            return 0;
        }
    }
}
