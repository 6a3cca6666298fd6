// Stand-in for UnityEngine.WWW: plain stand-in with no network. A request completes at once with
// the error "network unavailable" and no data.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;

        public WWW(string url)
        {
            m_Url = url;
        }

        public string error
        {
            get { return "network unavailable"; }
        }

        public string text
        {
            get { return ""; }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public void Dispose() { }
    }
}
