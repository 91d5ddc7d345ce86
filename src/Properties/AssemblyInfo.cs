using System.Runtime.CompilerServices;

// log4net reads its configuration from the app's config file.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
[assembly: InternalsVisibleTo("Net2ParkingClient.Tests")]
