/*
 * Declares three audit-saving overloads: a prepared AuditLogInfo with optional callback, a message
 * with a level, or an exception with an optional error code.
 */
using IxneRix.WeldedexModel;
using System;

namespace IxneRix.WeldedexApplication
{
    public interface IAuditingStoreService
    {
        void SaveAsync(AuditLogInfo auditLogInfo, Action callback = null);


        void SaveAsync(string description, string parmas, ELogLevel logLevel = ELogLevel.Info);

        void SaveAsync(string parmas, string description, Exception ex, string errorCode = "");
    }
}
