/*
 * Notification state that accepts NotificationAction, yet ProcessAction always returns an empty
 * sequence. ProcessAnyAction also returns an empty sequence for other action types.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NotificationSimulationState : IState<IEnumerable<NotificationSimulation>, NotificationSimulation, NotificationAction> {

	public IEnumerable<NotificationSimulation> ProcessAction(NotificationAction action)
	{
		return Enumerable.Empty<NotificationSimulation>();
	}

	public IEnumerable<NotificationSimulation> ProcessAnyAction(IAction action)
	{
		return action is not NotificationAction notificationAction ? Enumerable.Empty<NotificationSimulation>() : ProcessAction(notificationAction);
	}

	public bool CanProcessAction(IAction action)
	{
		return action is NotificationAction;
	}

}
