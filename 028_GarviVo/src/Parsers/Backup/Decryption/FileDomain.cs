/*
 * Backup file domains implicitly numbered 0 to 10 in declaration order, so inserting or reordering
 * members changes their numbers.
 */
using System;

namespace GarviVo.Parsers.Backup.Decryption
{
    public enum FileDomain
    {
        AppDomain,
        CameraRollDomain,
        DatabaseDomain,
        HomeDomain,
        KeychainDomain,
        ManagedPreferencesDomain,
        MediaDomain,
        MobileDeviceDomain,
        RootDomain,
        SystemPreferencesDomain,
        WirelessDomain
    }
}
