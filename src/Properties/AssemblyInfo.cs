// log4net reads its configuration from the log4net section of ralletia.exe.config.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
