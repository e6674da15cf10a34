/*
 * Holds the editable command text as a list of input elements with one flat cursor index, plus
 * feedback lines and a recall history of earlier entries. Most editing, cursor and history methods
 * change this state and then publish McaUpdateRequested in the display context's event scope,
 * while a refused step plays the error sound instead. Line and column come from dividing the flat
 * index by the view width, and that width also selects the length limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views;
using Quamerio.Nas.Crc.Ui.Sounds;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

public class McaManager : IMcaManager {
    private const int MAX_RECALL_HISTORY = 9;

    private readonly EramDisplayContext mDisplayContext;
    private readonly ISoundManager mSoundManager;

    /// <summary>
    /// The newest entry is at index 0; when nine are stored, the last one is removed before a new
    /// one is inserted.
    /// </summary>
    private readonly List<List<InputElement>> mRecallHistory; // limit to 9 items in a FIFO queue

    private int mCursorPosition;
    /// <summary>
    /// -1 means no recall is in progress, so the next recall shows index 0, the newest entry.
    /// </summary>
    private int mHistoryIndex = -1;

    public McaManager(EramDisplayContext displayContext, ISoundManager soundManager) {
        mDisplayContext = displayContext;
        mSoundManager = soundManager;
        mRecallHistory = [];

        InputElements = [];
        FeedbackArea = [];
    }

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private McaViewSettings ViewSettings => DisplaySettings.McaViewSettings;

    private int EventScope => mDisplayContext.EventScope;
    /// <summary>
    /// A 30-column view allows 1020 elements; any other width allows 1500.
    /// </summary>
    private int MaxCharacterCount => ViewSettings.Width == 30 ? 1020 : 1500;

    public List<InputElement> InputElements { get; }
    public string PreviewArea => string.Concat(InputElements.Select(e => e.Character));
    public bool PreviewAreaIsEmpty => PreviewArea == "";
    public List<string> FeedbackArea { get; }
    public bool FeedbackAreaIsEmpty => FeedbackArea.Count == 0;
    public bool FeedbackIsError { get; private set; }
    public int CursorColumn => mCursorPosition % ViewSettings.Width;
    public int CursorLine => mCursorPosition / ViewSettings.Width;

    public bool IsInsertMode { get; set; }

    /// <summary>
    /// Removes the element before the cursor and steps back; at position 0 only the error sound
    /// plays.
    /// </summary>
    public void Backspace() {
        if (mCursorPosition == 0) {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        InputElements.RemoveAt(mCursorPosition - 1);
        mCursorPosition--;

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// Removes the element under the cursor without moving it; at or past the end it returns with
    /// no sound and no update.
    /// </summary>
    public void Delete() {
        if (InputElements.Count <= mCursorPosition) {
            return;
        }

        InputElements.RemoveAt(mCursorPosition);

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    public void MoveCursorToStart() {
        mCursorPosition = 0;
    }

    public void MoveCursorToEnd() {
        mCursorPosition = PreviewArea.Length;
    }

    public void MoveCursorUp() {
        if (mCursorPosition == 0) {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        // Moves one row up, clamped to 0: with width 30, position 12 becomes 0 and position 45
        // becomes 15.
        mCursorPosition = Math.Max(mCursorPosition - ViewSettings.Width, 0);

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    public void MoveCursorDown() {
        if (mCursorPosition == PreviewArea.Length) {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        mCursorPosition = Math.Min(mCursorPosition + ViewSettings.Width, PreviewArea.Length);

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    public void MoveCursorLeft() {
        if (mCursorPosition == 0) {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        mCursorPosition--;

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    public void MoveCursorRight() {
        if (mCursorPosition == PreviewArea.Length) {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        mCursorPosition++;

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// Forward goes to bottom-right unless already there, in which case it goes to top-left;
    /// backward goes to top-left, but from top-left either direction goes to bottom-right. No
    /// update is published.
    /// </summary>
    public void Tab(bool forward) {
        bool atTopLeft = CursorLine == mDisplayContext.PreviewAreaTopLine && CursorColumn == 0;
        bool atBottomRight = mCursorPosition == PreviewArea.Length || CursorColumn == mDisplayContext.PreviewAreaBottomLine && CursorColumn == ViewSettings.Width;

        if (forward && !atBottomRight || atTopLeft) {
            // Move to bottom-right
            mCursorPosition = Math.Min(PreviewArea.Length, (mDisplayContext.PreviewAreaBottomLine + 1) * ViewSettings.Width - 1);
        } else {
            // Move to top-left
            mCursorPosition = mDisplayContext.PreviewAreaTopLine * ViewSettings.Width;
        }
    }

    public void NextLine() {
        // Finds the start of the next row: with width 30, position 37 gives 67, then 67 - 7 = 60.
        var newPosition = mCursorPosition + ViewSettings.Width;
        newPosition -= newPosition % ViewSettings.Width;

        // Landing exactly on the text end is allowed; only overshooting clamps the cursor there,
        // with the error sound.
        if (newPosition > PreviewArea.Length) {
            // Move to bottom right
            mCursorPosition = PreviewArea.Length;
            mSoundManager.Play(SoundEvent.Error);
        } else {
            mCursorPosition = newPosition;
        }

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// Also resets the recall index, so the next recall starts again from the newest entry.
    /// </summary>
    public void ClearPreviewArea() {
        IsInsertMode = false;
        InputElements.Clear();
        ResetHistoryIndex();
        MoveCursorToStart();

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    public void ClearFeedbackArea() {
        FeedbackArea.Clear();
        ResetHistoryIndex();
        FeedbackIsError = false;

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// A pick added at the end of the text is padded: a space goes before it unless the last
    /// element already is one, and a space goes after it while under the limit. Picks inserted
    /// mid-text and all other elements go in bare.
    /// </summary>
    public void InsertElement(InputElement element) {
        if (element is InputElementPick) {
            if (mCursorPosition == InputElements.Count) {
                if (InputElements.Count >= 1 && InputElements[^1].Character != ' ') {
                    InsertElement(new InputElementChar(' '));
                }

                InsertElementInternal(element);

                if (InputElements.Count < MaxCharacterCount) {
                    InsertElement(new InputElementChar(' '));
                }
            } else {
                InsertElementInternal(element);
            }
        } else {
            InsertElementInternal(element);
        }

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// In insert mode the element is placed at the cursor and later ones shift right, refused with
    /// the error sound at the limit; in overwrite mode it replaces the element under the cursor or
    /// appends at the end.
    /// </summary>
    private void InsertElementInternal(InputElement element) {
        if (IsInsertMode) {
            if (InputElements.Count >= MaxCharacterCount) {
                mSoundManager.Play(SoundEvent.Error);
                return;
            }

            InputElements.Insert(mCursorPosition, element);
            mCursorPosition++;
        } else {
            // Writing at the last allowed slot sounds the error but still stores the element, and
            // the cursor stays there, so with limit 1500 further typing keeps overwriting index
            // 1499.
            if (mCursorPosition == MaxCharacterCount - 1) {
                mSoundManager.Play(SoundEvent.Error);
            }

            if (mCursorPosition < InputElements.Count) {
                InputElements[mCursorPosition] = element;
            } else {
                InputElements.Add(element);
            }

            if (mCursorPosition + 1 < MaxCharacterCount) {
                mCursorPosition++;
            }
        }
    }

    /// <summary>
    /// Replaces any earlier lines rather than appending; the recall index is left unchanged.
    /// </summary>
    public void SetFeedbackArea(bool isError, params string[] lines) {
        FeedbackArea.Clear();
        FeedbackIsError = isError;
        FeedbackArea.AddRange(lines);

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    private void ResetHistoryIndex() {
        mHistoryIndex = -1;
    }

    public void SaveToHistory() {
        SaveToHistory(InputElements);
    }

    /// <summary>
    /// Stores a new list copied from the elements, so later preview edits leave the saved entry
    /// unchanged; the element objects themselves are shared.
    /// </summary>
    public void SaveToHistory(List<InputElement> elements) {
        if (mRecallHistory.Count >= MAX_RECALL_HISTORY) {
            mRecallHistory.RemoveAt(MAX_RECALL_HISTORY - 1);
        }

        mRecallHistory.Insert(0, [.. elements]);
        ResetHistoryIndex();
    }

    /// <summary>
    /// Each call shows the next older entry, wrapping to the newest after the oldest, replaces the
    /// preview content and leaves insert mode; with no history it only sounds the error.
    /// </summary>
    public void RecallHistory() {
        if (mRecallHistory.Count == 0) {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        IsInsertMode = false;

        mHistoryIndex++;
        if (mHistoryIndex >= mRecallHistory.Count) {
            mHistoryIndex = 0;
        }

        InputElements.Clear();

        // Move cursor to end of first word
        var cursorPos = 0;

        for (var i = 0; i < mRecallHistory[mHistoryIndex].Count; i++) {
            InputElement element = mRecallHistory[mHistoryIndex][i];

            // The cursor goes just after the first space, but any non-character element moves it
            // onto that element's index, with the last one winning: 'AB C' followed by a pick
            // gives 3, then 4; 'QR AB' alone gives 3; no space and no pick leaves 0.
            if (element is InputElementChar && element.Character == ' ' && cursorPos == 0) {
                cursorPos = i + 1;
            } else if (element is not InputElementChar) {
                cursorPos = i;
            }

            InputElements.Add(element);
        }

        mCursorPosition = cursorPos;

        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }
}
