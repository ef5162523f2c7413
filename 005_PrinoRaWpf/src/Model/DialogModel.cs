/*
 * Holds the message type, title, message text and two button lists for a dialog window. Each
 * non-null button list is copied into a new observable collection. A null list leaves that side
 * with its initial empty collection, so neither collection is null after construction.
 */
using PrinoRa.Wpf.Model.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PrinoRa.Wpf.Model;

public class DialogModel
{
    public DialogModel(MessageType messageType, string title, string discription, List<DialogWindowButtonParam> rightSideButtons, List<DialogWindowButtonParam> leftSideButtons)
    {
        MessageType = messageType;
        Title = title;
        // The discription parameter is stored as Message.
        Message = discription;
        if (rightSideButtons != null)
        {
            RightSideButtonCollection = new ObservableCollection<DialogWindowButtonParam>(rightSideButtons);
        }

        if (leftSideButtons != null)
        {
            LeftSideButtonCollection = new ObservableCollection<DialogWindowButtonParam>(leftSideButtons);
        }
    }

    public MessageType MessageType { get; set; }

    public string Title { get; set; }

    public string Message { get; set; }

    public ObservableCollection<DialogWindowButtonParam> LeftSideButtonCollection { get; private set; } = [];

    public ObservableCollection<DialogWindowButtonParam> RightSideButtonCollection { get; private set; } = [];
}
