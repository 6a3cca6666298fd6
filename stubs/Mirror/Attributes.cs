// Stand-in for Mirror (networking): working host-mode replacement. Attributes the weaver would act on.
// Without a weaver, calling a [Command], [ClientRpc] or [TargetRpc] method runs its body where it is
// called, which is what a host does; [SyncVar] fields are plain fields.
using System;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public bool ignoreAuthority = false;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
    }
}
