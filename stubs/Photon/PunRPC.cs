// Stand-in for Photon PUN's [PunRPC]: marks the methods that PhotonView.RPC may call.
using System;

[AttributeUsage (AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
