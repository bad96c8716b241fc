using Resto.Front.Api;

namespace Plugin.AutoClosing
{
    /// <summary>What the module takes from the front, and the credentials orders are closed with.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; private set; }
        public static INotificationService Notifications { get; private set; }
        public static ICredentials Credentials { get; private set; }

        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
            Notifications = Resto.Front.Api.PluginContext.Notifications;
            Credentials = Operations.GetCredentials();
        }
    }
}
