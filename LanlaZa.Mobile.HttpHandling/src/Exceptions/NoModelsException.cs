using System;

namespace LanlaZa.Mobile.HttpHandling.Exceptions
{
    /// <summary>
    /// A case's model files gave no model to show.
    /// </summary>
    public class NoModelsException : Exception
    {
        public NoModelsException()
        {
        }
    }
}
