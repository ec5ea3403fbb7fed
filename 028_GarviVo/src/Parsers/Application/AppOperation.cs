/*
 * Two app actions, install and remove, implicitly numbered 0 and 1.
 */
namespace GarviVo.Parsers.Application
{
    public enum AppOperation { install, remove }
}
