/*
 * Backs a general-purpose Prism message dialog. OnDialogOpened copies whichever optional
 * parameters were passed (title, texts, message type, button lists and a link) into its
 * properties. It then raises one change notification so the view rebinds everything at once. A
 * button click closes the dialog with the result carried by that button's parameter object, and
 * IconName turns MessageType into a template name.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;

namespace PrinoRa.Wpf.ViewModels
{
    public class DialogViewModel : BindableBase, IDialogAware
    {
        public string Title { get; private set; } = "";
        public string Main { get; private set; }
        public string Message { get; private set; }
        public string WebUri { get; set; }
        public string WebUriText { get; set; }
        public bool IsWebUriVisible { get; private set; }
        public MessageType MessageType { get; private set; }
        /// <summary>
        /// Any MessageType value not listed here falls back to the information template.
        /// </summary>
        public string IconName => MessageType switch
        {
            MessageType.Information => "InfoIconTemplate",
            MessageType.Error => "ErrorIconTemplate",
            MessageType.Caution => "CautionIconTemplate",
            MessageType.Question => "QuestionIconTemplate",
            _ => "InfoIconTemplate",
        };

        /// <summary>
        /// The collections are created once in the constructor and only appended to in
        /// OnDialogOpened, so the list instances the view binds to never change.
        /// </summary>
        public List<DialogWindowButtonParam> RightSideButtonCollection { get; }
        public List<DialogWindowButtonParam> LeftSideButtonCollection { get; }

        public event Action<IDialogResult> RequestClose;
        public DelegateCommand<DialogWindowButtonParam> ButtonSelectedCommand { get; set; }
        public DialogViewModel()
        {
            RightSideButtonCollection = [];
            LeftSideButtonCollection = [];

            ButtonSelectedCommand = new DelegateCommand<DialogWindowButtonParam>(e =>
            {
                // The result comes from the clicked button's DialogWindowButtonParam, so each
                // button decides its own ButtonResult.
                RequestClose(new DialogResult(e.Result));
            });
        }

        public bool CanCloseDialog()
        {
            // Closing is never vetoed.
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Every key is optional, and a missing key leaves the earlier value: "" for Title,
            // null for the other strings.
            if (parameters.ContainsKey("Title"))
            {
                Title = parameters.GetValue<string>("Title");
            }

            if (parameters.ContainsKey("Main"))
            {
                Main = parameters.GetValue<string>("Main");
            }

            if (parameters.ContainsKey("Message"))
            {
                Message = parameters.GetValue<string>("Message");
            }

            if (parameters.ContainsKey("MessageType"))
            {
                MessageType = parameters.GetValue<MessageType>("MessageType");
            }

            if (parameters.ContainsKey("RightSideButtonCollection"))
            {
                var buttonList = parameters.GetValue<List<DialogWindowButtonParam>>("RightSideButtonCollection");
                // A null list under the key is ignored, and AddRange appends to whatever the
                // collection already holds.
                if(buttonList is not null)
                {
                    RightSideButtonCollection.AddRange(buttonList);
                }
            }

            if (parameters.ContainsKey("LeftSideButtonCollection"))
            {
                var buttonList = parameters.GetValue<List<DialogWindowButtonParam>>("LeftSideButtonCollection");
                if(buttonList is not null)
                {
                    LeftSideButtonCollection.AddRange(buttonList);
                }
            }

            if (parameters.ContainsKey("WebUri"))
            {
                WebUri = parameters.GetValue<string>("WebUri");
            }

            if (parameters.ContainsKey("WebUriText"))
            {
                WebUriText = parameters.GetValue<string>("WebUriText");
                // When WebUriText is passed as null, the link text falls back to the URI itself;
                // when the key is absent, WebUriText keeps its previous value.
                WebUriText ??= WebUri;
            }

            // The link shows only when a non-empty WebUri is present.
            IsWebUriVisible = !string.IsNullOrEmpty(WebUri);

            // The properties are plain auto-properties with no notification of their own, so a
            // null property name tells WPF bindings that all properties changed.
            RaisePropertyChanged(null);
        }
    }
}
