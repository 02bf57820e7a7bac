// Stand-in for SRDebugger's SROptionsPropertyChanged: the event type of SROptions.PropertyChanged.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
