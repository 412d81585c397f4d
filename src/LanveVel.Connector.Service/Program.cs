/*
 * Runs the connector either once from the command line or as a Windows service. In service mode,
 * ServiceBase.Run hosts ConnectorService, which builds its connector with no script, context or
 * entity in OnStart and forwards each later lifecycle event to it.
 */
using System.ServiceProcess;

namespace LanveVel.Connector.Service
{
    public static class Program
    {
        /// <summary>
        /// With arguments, script mode: script path, then context and entity JSON, both optional.
        /// Without, the service.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                new LanveVelConnector(args[0], args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : null).Start();
            }
            else
            {
                ServiceBase.Run(new ConnectorService());
            }
        }
    }

    public class ConnectorService : ServiceBase
    {
        private LanveVelConnector _connector;

        public ConnectorService()
        {
            ServiceName = "LanveVel Connector";
            // These flags make the service controller deliver pause, continue and shutdown to the
            // handlers below.
            CanPauseAndContinue = true;
            CanShutdown = true;
        }

        protected override void OnStart(string[] args)
        {
            _connector = new LanveVelConnector(null, null, null);
            _connector.Start();
        }

        /// <summary>
        /// Relies on OnStart having set _connector.
        /// </summary>
        protected override void OnStop() => _connector.Stop();

        protected override void OnPause() => _connector.Pause();

        protected override void OnContinue() => _connector.Continue();

        protected override void OnShutdown() => _connector.Shutdown();
    }
}
