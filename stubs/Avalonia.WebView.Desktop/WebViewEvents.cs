// Stands in for the browser library's navigation, title and zoom event arguments (WebViewCore.Events).
namespace WebViewCore.Events;

public class WebViewUrlLoadingEventArg : EventArgs
{
    public Uri? Url { get; init; }
    public bool Cancel { get; set; }
}

public class WebViewUrlLoadedEventArg : EventArgs
{
    public bool IsSuccess { get; init; }
}

public class WebViewDocumentTitleChangedEventArgs : EventArgs
{
    public string? Title { get; init; }
}

public class WebViewZoomLevelChangedEventArgs : EventArgs
{
    public double ZoomLevel { get; init; }
}
