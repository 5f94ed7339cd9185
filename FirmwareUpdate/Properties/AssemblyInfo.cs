// LogUtil's entries go to the appenders that App.config configures.
[assembly: log4net.Config.XmlConfigurator(Watch = false)]
