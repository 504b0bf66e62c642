/*
 * Notification type with no members.
 */
using Sirenix.OdinInspector;

public class NotificationSimulation {

}
