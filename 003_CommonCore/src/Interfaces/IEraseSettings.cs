using MiplWrapper;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// How the erase tool fills in what it removes; the program sets the method it uses.
	/// </summary>
	public interface IEraseSettings
	{
		ImageInpaintMethodEnum ImageInpaintMethod { get; set; }
	}
}
