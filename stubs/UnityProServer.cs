// Stand-in for the suite's automation interfaces: the application, its project, the project's
// configuration and CPU. The project is read from a file in the stand-in's own XML format (README).
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace UnityProServer
{
    #region Interfaces

    public interface IApplication
    {
        string Version { get; }

        /// <summary>
        /// 0 when no project is open.
        /// </summary>
        int IsProjectOpen { get; }

        void ImportProject(string projectPath);

        IProject get_Project(int index);

        void ProjectClose();
    }

    public interface IProject
    {
        IConfiguration Configuration { get; }

        void Export(string exportedProjectPath, int options);
    }

    public interface IConfiguration
    {
        ICpu Cpu { get; }
    }

    public interface ICpu
    {
        string Family { get; }

        string PartNumber { get; }

        string Version { get; }
    }

    public enum epsrDtmType
    {
        EPSR_DTMTYPE_BLOCK,
        EPSR_DTMTYPE_COMMUNICATION,
        EPSR_DTMTYPE_DEVICE,
        EPSR_DTMTYPE_GATEWAY,
        EPSR_DTMTYPE_MODULE
    }

    #endregion

    #region Stand-in classes

    /// <summary>
    /// Holds at most one project, loaded from a project file.
    /// </summary>
    public class StandInApplication : IApplication
    {
        private StandInProject _project                                 = null;

        public string Version
        {
            get { return typeof(StandInApplication).Assembly.GetName().Version.ToString(); }
        }

        public int IsProjectOpen
        {
            get { return _project == null ? 0 : 1; }
        }

        /// <summary>
        /// Throws when the file is not XML or its root is not a Project element.
        /// </summary>
        public void ImportProject(string projectPath)
        {
            XDocument _document                                         = XDocument.Load(projectPath);
            if (_document.Root.Name != "Project")
                throw new COMException("Not a project file (" + projectPath + ")");

            _project                                                    = new StandInProject(_document);
        }

        /// <summary>
        /// The loaded project, null when none is open.
        /// </summary>
        public IProject get_Project(int index)
        {
            return _project;
        }

        public void ProjectClose()
        {
            _project                                                    = null;
        }
    }

    /// <summary>
    /// A loaded project file; its DTMs are reached through IProject3.
    /// </summary>
    public class StandInProject : IProject, PSRDtmLib.IProject3
    {
        private XDocument _document                                     = null;

        public StandInProject(XDocument document)
        {
            _document                                                   = document;
        }

        public IConfiguration Configuration
        {
            get { return new StandInConfiguration(_document.Root.Element("Cpu")); }
        }

        public object DTMRoot
        {
            get { return new PSRDtmLib.StandInDtmRoot(_document.Root.Elements("Dtm")); }
        }

        /// <summary>
        /// Writes the project in the format it was read from, so the file imports again.
        /// </summary>
        public void Export(string exportedProjectPath, int options)
        {
            _document.Save(exportedProjectPath);
        }
    }

    /// <summary>
    /// The project's configuration; its CPU is null when the file has no Cpu element.
    /// </summary>
    public class StandInConfiguration : IConfiguration
    {
        private XElement _cpu                                           = null;

        public StandInConfiguration(XElement cpu)
        {
            _cpu                                                        = cpu;
        }

        public ICpu Cpu
        {
            get { return _cpu == null ? null : new StandInCpu(_cpu); }
        }
    }

    /// <summary>
    /// The CPU, read from the Cpu element's attributes.
    /// </summary>
    public class StandInCpu : ICpu
    {
        private XElement _cpu                                           = null;

        public StandInCpu(XElement cpu)
        {
            _cpu                                                        = cpu;
        }

        public string Family
        {
            get { return (string)_cpu.Attribute("Family"); }
        }

        public string PartNumber
        {
            get { return (string)_cpu.Attribute("PartNumber"); }
        }

        public string Version
        {
            get { return (string)_cpu.Attribute("Version"); }
        }
    }

    #endregion
}
