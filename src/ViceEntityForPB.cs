/*
 * Pairs a ServerUri string, empty by default, with a ViceProcessId value.
 */
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;


namespace ViceController
{
    public class ViceEntityForPB 
    {
        public string ServerUri = string.Empty;
        public int ViceProcessId
        {
            get;
            set;
        }
    }
}
