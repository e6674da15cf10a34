/*
 * Contract for a multi-line text entry area built from InputElement items. It tracks a cursor
 * line, a cursor column and an insert mode, and it edits and navigates the input. It keeps a
 * preview area and a feedback area marked as error or not, and it saves or recalls history.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

public interface IMcaManager
{
    int CursorColumn { get; }
    int CursorLine { get; }
    List<string> FeedbackArea { get; }
    bool FeedbackAreaIsEmpty { get; }
    bool FeedbackIsError { get; }
    List<InputElement> InputElements { get; }
    bool IsInsertMode { get; set; }
    string PreviewArea { get; }
    bool PreviewAreaIsEmpty { get; }

    void Backspace();
    void ClearFeedbackArea();
    void ClearPreviewArea();
    void Delete();
    void InsertElement(InputElement element);
    void MoveCursorDown();
    void MoveCursorLeft();
    void MoveCursorRight();
    void MoveCursorToEnd();
    void MoveCursorToStart();
    void MoveCursorUp();
    void NextLine();
    void RecallHistory();
    void SaveToHistory();
    void SaveToHistory(List<InputElement> elements);
    void SetFeedbackArea(bool isError, params string[] lines);
    void Tab(bool forward);
}
