/*
 * Two factory kinds, Backup as 0 and Service as 1, numbered implicitly.
 */
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Backup;
using GarviVo.Parsers.Backup.Decryption;

namespace GarviVo.Parsers.Information.Factory
{
    public enum FactoryType
    { 
        Backup,
        Service
    }
}
