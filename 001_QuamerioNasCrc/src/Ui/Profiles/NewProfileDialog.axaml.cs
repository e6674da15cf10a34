/*
 * Dialog window that shows a NewProfileViewModel, closes when Cancel_Click runs, and disposes its
 * view model once the window has closed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Profiles;

public partial class NewProfileDialog : DialogWindow
{
    public NewProfileDialog(NewProfileViewModel viewModel)
    {
        // Required to initialize variables
        InitializeComponent();

        // The dialog takes ownership of the view model passed in; OnClosed disposes it.
        this.DataContext = viewModel;
    }
    
    protected void OnLoad(EventArgs e) => this.ArtccList.Focus();

    protected override void OnClosed(EventArgs e)
    {
        // The type check skips disposal if DataContext was replaced with something else or
        // cleared.
        if (this.DataContext is NewProfileViewModel vm)
        {
            vm.Dispose();
        }

        base.OnClosed(e);
    }

    /// <summary>
    /// Closing here leads to OnClosed, which disposes the view model.
    /// </summary>
    public void Cancel_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
}
