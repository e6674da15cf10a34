/*
 * Creates messages area tab view models for the main tab, the notes tab, and a chat tab for each
 * callsign.
 */
namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public interface ITabViewModelFactory
{
    MainTabViewModel CreateMainTabViewModel();
    ChatTabViewModel CreateChatTabViewModel(string callsign);
    NotesTabViewModel CreateNotesTabViewModel();
}
