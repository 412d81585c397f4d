using System.Collections.Generic;
using System.Security.Cryptography;

namespace LanveVel.Connector.PlatformApi.Models
{
    public enum QueryContext
    {
        List,
        Approve,
        DataAccess
    }

    public enum EntityKind
    {
        Agent,
        Resource,
        UserDefinedEntity,
        MisEntityItem,
        Commitment,
        Event,
        Interaction
    }

    /// <summary>
    /// Values are set explicitly and should stay stable; Error is zero, so an unset status reads as
    /// Error.
    /// </summary>
    public enum OperationStatus
    {
        //operation has an error and has stopped
        Error = 0,
        //is still in process of execution
        Processing = 1,
        //has been created, but is not yet started
        Created = 2,
        //successfully executed
        Completed = 3
    }
}
