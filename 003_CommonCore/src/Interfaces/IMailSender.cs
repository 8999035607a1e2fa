/*
 * Shares a set of files by email, given their paths.
 */
using System.Windows;

namespace Common.Core.Interfaces
{
	public interface IMailSender
	{
		void ShareFilesEmail(string[] pathes);
	}
}
