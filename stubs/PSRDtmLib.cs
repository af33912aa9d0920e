// Stand-in for the suite's automation interfaces: the project's DTM root, its collection of DTMs
// and each DTM, read from the project file's Dtm elements in file order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using UnityProServer;

namespace PSRDtmLib
{
    #region Interfaces

    public interface IProject3
    {
        object DTMRoot { get; }
    }

    public interface IPServerDtmRoot
    {
        void Dtms(ref object dtmCollection);
    }

    public interface IPServerDtms
    {
        int Count { get; }

        IEnumerator GetEnumerator();
    }

    public interface IPServerDtm
    {
        string AliasName { get; }

        string DtmId { get; }

        int Id { get; }

        epsrDtmType DtmType { get; }

        void GetControlParameter(ref string xmlParameter, ref bool invalid);
    }

    #endregion

    #region Stand-in classes

    /// <summary>
    /// The project's DTMs; it hands itself out as their collection.
    /// </summary>
    public class StandInDtmRoot : IPServerDtmRoot, IPServerDtms
    {
        private List<IPServerDtm> _dtms                                 = null;

        public StandInDtmRoot(IEnumerable<XElement> dtmElements)
        {
            _dtms                                                       = dtmElements.Select(_element => (IPServerDtm)new StandInDtm(_element)).ToList();
        }

        public int Count
        {
            get { return _dtms.Count; }
        }

        public void Dtms(ref object dtmCollection)
        {
            dtmCollection                                               = this;
        }

        public IEnumerator GetEnumerator()
        {
            return _dtms.GetEnumerator();
        }
    }

    /// <summary>
    /// One DTM, read from a Dtm element; DtmType is an epsrDtmType member's name or a number.
    /// </summary>
    public class StandInDtm : IPServerDtm
    {
        private XElement _dtm                                           = null;

        public StandInDtm(XElement dtm)
        {
            _dtm                                                        = dtm;
        }

        public string AliasName
        {
            get { return (string)_dtm.Attribute("AliasName"); }
        }

        public string DtmId
        {
            get { return (string)_dtm.Attribute("DtmId"); }
        }

        public int Id
        {
            get { return (int)_dtm.Attribute("Id"); }
        }

        public epsrDtmType DtmType
        {
            get { return (epsrDtmType)Enum.Parse(typeof(epsrDtmType), (string)_dtm.Attribute("DtmType")); }
        }

        /// <summary>
        /// Gives the inner XML of the ControlParameter child; throws when there is none.
        /// </summary>
        public void GetControlParameter(ref string xmlParameter, ref bool invalid)
        {
            XElement _controlParameter                                  = _dtm.Element("ControlParameter");
            if (_controlParameter == null)
                throw new COMException("The DTM has no control parameters (" + AliasName + ")");

            xmlParameter                                                = string.Concat(_controlParameter.Nodes().Select(_node => _node.ToString(SaveOptions.DisableFormatting)));
            invalid                                                     = false;
        }
    }

    #endregion
}
