/*
 * Something that can be stopped and restarted, with a flag telling whether it is running.
 */
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces
{
	public interface IRestartable
	{
		bool IsRunning { get; }
		void Restart();
		void Stop();
	}
}
