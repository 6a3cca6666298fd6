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

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return true; }
        }

        public string error
        {
            get { return "network unavailable"; }
        }

        public string text
        {
            get { return ""; }
        }

        public byte[] bytes
        {
            get { return new byte[0]; }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public void Dispose() { }
    }
}
