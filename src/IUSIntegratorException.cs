/*
 * Carries the HTTP status code and description of a failed call, while the base Exception gets no
 * message of its own.
 */
using System;
using System.Net;

namespace IUSIntegrator
{
    public class IUSIntegratorException : Exception
    {
        public HttpStatusCode StatusCode;
        public string StatusDescription;

        public IUSIntegratorException(HttpStatusCode code, string description)
        {
            this.StatusCode = code;
            this.StatusDescription = description;

        }
    }

}
