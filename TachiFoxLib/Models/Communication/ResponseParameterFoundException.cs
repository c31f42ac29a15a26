using System;
using System.Collections.Generic;

namespace TachiFoxLib.Models.Communication
{
    /// <summary>
    /// Hands the portal's actions other than an INI update from the portal worker to its
    /// completion (ResponseController).
    /// </summary>
    public class ResponseParameterFoundException : Exception
    {
        public ResponseParameterFoundException(List<ResponseParameter> responseParameters)
        {
            ResponseParameters = responseParameters;
        }

        public List<ResponseParameter> ResponseParameters { get; }
    }
}
