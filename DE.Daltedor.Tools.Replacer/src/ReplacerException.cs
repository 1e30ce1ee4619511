using System;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Fehler bei der Such- oder Ersetzungsoperation
    /// </summary>
    [Serializable]
    public class ReplacerException : Exception
    {
        public ReplacerException(string message)
            : base(message)
        {
        }
    }
}
