/*
 * Restartable scheduler that takes actions or functions at a priority and sub-priority, Main and
 * Middle by default. Work is either fire-and-forget or returned as an awaitable Task, and one
 * priority's queue can be cleared.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces
{
	public interface ITaskManager: IRestartable
	{
		void Schedule(Action action, PriorityEnum priority = PriorityEnum.Main, SubPriorityEnum subPriority = SubPriorityEnum.Middle);
		void Schedule(string id, Action action, PriorityEnum priority = PriorityEnum.Main, SubPriorityEnum subPriority = SubPriorityEnum.Middle);

		/// <summary>
		/// The Task completes with the function's return value, or once the action has run.
		/// </summary>
		Task<T> ScheduleAsync<T>(Func<T> func, PriorityEnum priority = PriorityEnum.Main, SubPriorityEnum subPriority = SubPriorityEnum.Middle);
		Task ScheduleAsync(Action action, PriorityEnum priority = PriorityEnum.Main, SubPriorityEnum subPriority = SubPriorityEnum.Middle);

		Task<T> ScheduleAsync<T>(string id, Func<T> func, PriorityEnum priority = PriorityEnum.Main, SubPriorityEnum subPriority = SubPriorityEnum.Middle);
		Task ScheduleAsync(string id, Action action, PriorityEnum priority = PriorityEnum.Main, SubPriorityEnum subPriority = SubPriorityEnum.Middle);

		void ClearQueue(PriorityEnum priority);
		bool ChangeOperationSubPriority(string operationKey, SubPriorityEnum newSubPriority);
	}
}
