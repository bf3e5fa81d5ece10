/*
 * Defines the exception types that Api and ApiAuthenticator throw for failed backend calls, each
 * subtype marking one failure kind: connection, token rejection, OAuth grant, validation with
 * per-field errors, battle deletion and Facebook-only authorisation. Report writes any of them to
 * the log at Error severity.
 */
using System;
using System.Collections.Generic;
using App.Core.Debug;

namespace App.Core.Comm
{
    /// <summary>
    /// A failed backend call. The subclasses name the failures that callers treat apart.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        public void Report()
        {
            Log.Report(this);
        }
    }

    public class ApiAuthorisationException : ApiException
    {
        public ApiAuthorisationException(string message) : base(message) { }
    }

    public class ApiOAuthException : ApiException
    {
        public ApiOAuthException(string message) : base(message) { }
    }

    public class ApiConnectionException : ApiException
    {
        public ApiConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Thrown by Api.DeleteBattle in place of any ApiException other than the connection,
    /// authorisation and OAuth kinds.
    /// </summary>
    public class ApiDeleteBattleException : ApiException
    {
        public ApiDeleteBattleException(string message) : base(message) { }
    }

    public class ApiValidationException : ApiException
    {
        public ApiValidationException(string message, List<ApiFieldValidationException> fieldExceptions)
            : base(message)
        {
            FieldExceptions = fieldExceptions;
        }

        /// <summary>
        /// Can be empty when the 400 body held no readable field errors.
        /// </summary>
        public List<ApiFieldValidationException> FieldExceptions { get; private set; }
    }

    /// <summary>
    /// Derives from Exception, not ApiException, so a handler catching ApiException does not catch
    /// it.
    /// </summary>
    public class ApiFacebookAuthorisationException : Exception
    {
        public ApiFacebookAuthorisationException(string message) : base(message) { }
    }
}
