/*
 * Avalonia view for a browser display. It takes its view model from DataContext, and on first load
 * it registers on the event bus, runs the view model's web view initialization and announces
 * DisplayLoaded. It moves focus to the browser control for focus requests that carry its display
 * id. It passes zoom and title changes from the web view to the view model. A navigation's URL is
 * held when it starts and written to the display context only if it completes successfully.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using WebViewCore.Events;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser;

public partial class BrowserDisplay : UserControl, IDisposable
{
  /// <summary>
  /// Reads through mViewModel, so it throws a NullReferenceException until DataContextChanged has
  /// supplied a view model.
  /// </summary>
  private BrowserDisplaySettings Settings => mViewModel.DisplayContext.Settings;
  private bool mIsDisposed;
  private BrowserDisplayViewModel mViewModel;
  /// <summary>
  /// URL of the most recent navigation start, kept until the matching completion decides whether it
  /// becomes CurrentUrl.
  /// </summary>
  private string mUrlLoading = "";

  public BrowserDisplay()
  {
    InitializeComponent();

    Loaded += BrowserDisplay_Loaded;
    Unloaded += BrowserDisplay_Unloaded;
    DataContextChanged += BrowserDisplay_DataContextChanged;
  }

  public async void HandleEvent(DisplayFocusRequested evt)
  {
    // Focus requests reach every display in the scope, and only the display with the matching id
    // responds.
    if (evt.DisplayId != Settings.Id)
    {
      return;
    }

    await SetFocus();
  }

  private async void BrowserDisplay_Loaded(object? sender, RoutedEventArgs e)
  {
    // Detaching the handler first makes registration and the DisplayLoaded publication happen
    // once, even if the control is loaded again.
    Loaded -= BrowserDisplay_Loaded;
    EventBus.Register(this, Settings.EventScope);

    mViewModel?.HandleCoreWebView2InitializationCompleted();

    if (mViewModel is { FocusOnLoad: true })
    {
      await SetFocus();
    }

    EventBus.Publish(this, DisplayLoaded.Instance, Settings.EventScope);
  }

  private void BrowserDisplay_Unloaded(object? sender, RoutedEventArgs e)
  {
  }

  private void BrowserDisplay_DataContextChanged(object? sender, EventArgs e)
  {
    // A cleared DataContext is ignored, so the previous view model stays in use.
    if (DataContext == null)
    {
      return;
    }

    if (DataContext is not BrowserDisplayViewModel viewModel)
    {
      throw new ApplicationException($"Invalid type provided for DataContext. Expecting {nameof(BrowserDisplayViewModel)}, received {DataContext.GetType().Name}.");
    }

    mViewModel = viewModel;
    mViewModel.SetView(this);
  }

  private async Task SetFocus()
  {
    BrowserControl.Focus();
  }

  private void BrowserControl_NavigationStarting(object? sender, WebViewUrlLoadingEventArg e)
  {
    mUrlLoading = e.Url.ToString();
  }

  private async void BrowserControl_NavigationCompleted(object? sender, WebViewUrlLoadedEventArg e)
  {
    // A failed navigation leaves CurrentUrl at the last URL that loaded successfully.
    if (e.IsSuccess && mViewModel != null)
    {
      mViewModel.DisplayContext.CurrentUrl = mUrlLoading;
    }
  }

  private void ZoomLevelChanged(object? sender, WebViewZoomLevelChangedEventArgs e)
  {
    mViewModel?.HandleZoomFactorChangedByUser(e.ZoomLevel);
  }

  private void DocumentTitleChanged(object? sender, WebViewDocumentTitleChangedEventArgs e)
  {
    // A null title is shown as "Loading...".
    mViewModel?.HandleDocumentTitleChanged(e.Title ?? "Loading...");
  }

  protected virtual void Dispose(bool disposing)
  {
    // A repeated Dispose returns here, so the event bus is unregistered only once.
    if (mIsDisposed)
    {
      return;
    }

    if (disposing)
    {
      EventBus.Unregister(this);
    }

    mIsDisposed = true;
  }

  public void Dispose()
  {
    Dispose(disposing: true);
    GC.SuppressFinalize(this);
  }
}
