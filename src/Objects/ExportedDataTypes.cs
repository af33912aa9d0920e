using System;

namespace UnityAccessBrick.Objects
{
    /// <summary>
    /// Class which contains DTM Scanner information.
    /// </summary>
    public class DTMScannerInfo
    {
        public string AliasName
        {
            get;
            set;
        }

        public string DtmId
        {
            get;
            set;
        }

        /// <summary>
        /// Numeric id reported by the suite, distinct from the string DtmId.
        /// </summary>
        public Int32 Id
        {
            get;
            set;
        }

        public eDTMType DTMType
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the XML from GetControlParameter, or an empty string when that call failed.
        /// </summary>
        public string GetCtrlParamXML
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Class which contains package informations
    /// </summary>
    public class PackageInfo
    {
        /// <summary>
        /// Version string of the connected suite application.
        /// </summary>
        public string Version
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Class which contain the project informations
    /// </summary>
    public class ProjectInfo
    {
        /// <summary>
        /// Family, part number and version come from the project's configured CPU.
        /// </summary>
        public string Family
        {
            get;
            set;
        }

        public string PartNumber
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }
    }
}
