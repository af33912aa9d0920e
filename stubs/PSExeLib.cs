// Stand-in for the suite's automation interfaces: the connector that hands out the application.
using UnityProServer;

namespace PSExeLib
{
    /// <summary>
    /// Connects to the suite's stand-in application.
    /// </summary>
    public class PSEConnector
    {
        public IApplication GetApplication()
        {
            return new StandInApplication();
        }
    }
}
