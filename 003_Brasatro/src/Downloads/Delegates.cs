namespace Downloads
{
    /// <summary>
    /// Delegate for handling verification events
    /// </summary>
    internal delegate void VerificationEventHandler(object sender, VerificationEventArgs e);

    /// <summary>
    /// Delegate for handling failed request events
    /// </summary>
    internal delegate void RequestFailedEventHandler(object sender, RequestFailedEventArgs e);

    /// <summary>
    /// Delegate for handling error data events
    /// </summary>
    internal delegate void ErrorDataEventHandler(object sender, ErrorDataEventArgs e);

    /// <summary>
    /// Delegate for handling operation completed events
    /// </summary>
    internal delegate void OperationCompletedEventHandler(object sender, OperationCompletedEventArgs e);

    /// <summary>
    /// Delegate for handling process error events
    /// </summary>
    internal delegate void ProcessErrorEventHandler(object sender, ProcessErrorEventArgs e);
}
