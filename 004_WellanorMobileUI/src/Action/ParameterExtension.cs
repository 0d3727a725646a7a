/*
 * Returns the "func" entry of a parameter dictionary, throwing a plain Exception when the key is
 * absent, so callers need no check.
 */
using System;
using System.Collections.Generic;

namespace Wellanor.Mobile.UI.Action
{
    public static class ParameterExtension
    {
        public static string GetFuncParameter(this Dictionary<string, string> parameters)
        {
            if (!parameters.ContainsKey("func"))
            {
                throw new Exception("Arguments for seclock script notification not valid");
            }

            return parameters["func"];
        }
    }
}
