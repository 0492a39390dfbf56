/*
 * Declares an importer class with nothing but an empty constructor.
 */
namespace Prilerel.IO
{
	public class ModVlockImporter
	{
		public ModVlockImporter()
		{

		}
	}
}
