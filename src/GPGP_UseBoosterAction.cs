/*
 * Two serializable packet types that derive from GPGPacket and add no fields.
 */
using System;

[Serializable]
public class GPGP_UseBoosterAction : GPGPacket
{
    public GPGP_UseBoosterAction()
    {
    }
}

[Serializable]
public class GPGP_PerfectStartAction : GPGPacket
{
    public GPGP_PerfectStartAction()
    {
    }
}
