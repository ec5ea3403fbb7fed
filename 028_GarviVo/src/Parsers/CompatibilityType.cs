/*
 * Compatibility results implicitly numbered 0 to 4; Unknown is the default value.
 */
namespace GarviVo.Parsers
{
	public enum CompatibilityType 
	{ 
		Unknown, 
		Compatible, 
		NotWritable, 
		SourceDoesntMatchOutput,
		UnsupportedNewDeviceOrFirmware
	}
}
