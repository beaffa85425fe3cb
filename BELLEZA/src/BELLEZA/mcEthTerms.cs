/*
 * Plain data holder; SerienNr starts as two zero bytes, and ButtonRef returns the instance itself.
 */
using System;

namespace BELLEZA
{
    public class cEthTerms
    {
        public byte[] SerienNr = new byte[2];
        public string IP { get; set; }

        public string Version { get; set; }

        public string Data { get; set; }

        public string MacAdresse { get; set; }

        public object ButtonRef { get { return this; } }
    }
}
