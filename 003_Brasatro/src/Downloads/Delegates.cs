namespace Downloads
{
    /// <summary>
    /// Delegate for handling verification events
    /// </summary>
    internal delegate void ItemEventHandler(object sender, VerificationEventArgs e);

    /// <summary>
    /// Delegate for handling failed request events
    /// </summary>
    internal delegate void ValueEventHandler(object sender, RequestFailedEventArgs e);

    /// <summary>
    /// Delegate for handling error data events
    /// </summary>
    internal delegate void StateEventHandler(object sender, ErrorDataEventArgs e);

    /// <summary>
    /// Delegate for handling operation completed events
    /// </summary>
    internal delegate void ChangeEventHandler(object sender, OperationCompletedEventArgs e);

    /// <summary>
    /// Delegate for handling process error events
    /// </summary>
    internal delegate void UpdateEventHandler(object sender, ProcessErrorEventArgs e);
}
