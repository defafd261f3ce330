// Stand-in for the host ERP shell's common services (Sage.PL.Common.Interfaces, dialogs, tools): messages and
// dialogs are printed and recorded, the popup and the settings answer from what they were given. Not the real shell.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Metadata.API.Enums;

namespace Sage.PL.Common.Interfaces
{
    public enum PossibleResults { OK, OKCancel }

    public enum MessageResult { None, OK, Cancel }

    public interface IShowMessage
    {
        void ShowError(string message, string title = null);

        void ShowWarning(string message, string title = null);
    }

    public interface ISynchronizationContextHelper
    {
        void EnsureUISynchronizationContext();
    }

    public class PopupServicePresentationArgs
    {
        public string Title { get; set; }

        public string Name { get; set; }

        public Sage.PL.App.Interfaces.Enums.WindowLayoutType LayoutType { get; set; }

        public WindowType WindowType { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool IsSingleInstanceWindow { get; set; }
    }

    public class PopupServiceArgs
    {
        public string DataMetadata { get; set; }

        public string UiMetadata { get; set; }

        public object DataOperationsService { get; set; }

        public PossibleResults PossibleButtons { get; set; }

        public string InitialData { get; set; }
    }

    public class PopupServiceResult
    {
        public MessageResult OperationResult { get; set; }

        public string ResultData { get; set; }
    }

    public interface IPopupUIService
    {
        PopupServiceResult Show(string name, PopupServicePresentationArgs presentationArgs, PopupServiceArgs args);
    }

    public class ShowMessage : IShowMessage
    {
        public List<string[]> Messages { get; } = new List<string[]>();

        public void ShowError(string message, string title = null) => Record("Błąd", message, title);

        public void ShowWarning(string message, string title = null) => Record("Ostrzeżenie", message, title);

        private void Record(string kind, string message, string title)
        {
            Messages.Add(new[] { kind, title, message });
            Console.WriteLine($"[{kind}] {title}: {message}");
        }
    }

    /// <summary>Answers OK with the data shown, unless <see cref="Answer"/> or <see cref="AnswerData"/> is set.</summary>
    public class PopupUIService : IPopupUIService
    {
        public MessageResult Answer { get; set; } = MessageResult.OK;

        public string AnswerData { get; set; }

        public List<PopupServiceArgs> Shown { get; } = new List<PopupServiceArgs>();

        public PopupServiceResult Show(string name, PopupServicePresentationArgs presentationArgs, PopupServiceArgs args)
        {
            Shown.Add(args);
            return new PopupServiceResult { OperationResult = Answer, ResultData = AnswerData ?? args.InitialData };
        }
    }

    public class SynchronizationContextHelper : ISynchronizationContextHelper
    {
        public void EnsureUISynchronizationContext()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            }
        }
    }
}

namespace Sage.PL.Common.Interfaces.UserSettings
{
    public interface IUserSettingsService
    {
        string GetSetting(string key);

        void SaveSetting(string key, string value);
    }

    public class UserSettingsService : IUserSettingsService
    {
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();

        public string GetSetting(string key) => _settings.TryGetValue(key, out var value) ? value : null;

        public void SaveSetting(string key, string value) => _settings[key] = value;
    }

    public static class UserSettingsHelper
    {
        public static bool ShouldUseLastFrameParams(IUserSettingsService userSettingsService) =>
            userSettingsService.GetSetting("UseLastFrameParams") == bool.TrueString;
    }
}

namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public enum ProgressBarMode { Normal, Indeterminate }

    public class ProgressChangeRequestedEventArgs : EventArgs
    {
        public ProgressChangeRequestedEventArgs(int progress) => Progress = progress;

        public int Progress { get; }
    }

    public delegate void ProgressChangeRequestedEventHandler(object sender, ProgressChangeRequestedEventArgs e);

    public interface IProgressChangeRequested
    {
        event ProgressChangeRequestedEventHandler ProgressChangeRequested;
    }

    public class ProgressBarConfiguration
    {
        public TimeSpan? CloseAfterFinished { get; private set; }

        public ProgressBarMode Mode { get; private set; }

        public ProgressBarConfiguration CloseDialogAfterFinished(TimeSpan delay)
        {
            CloseAfterFinished = delay;
            return this;
        }

        public ProgressBarConfiguration SetProgressBarMode(ProgressBarMode mode)
        {
            Mode = mode;
            return this;
        }
    }

    public interface IDynamicDialogProvider
    {
        DynamicDialog CreateBuilder();
    }

    /// <summary>Records every dialog shown; answers <see cref="Answer"/> when set.</summary>
    public class DynamicDialogProvider : IDynamicDialogProvider
    {
        public DialogButton.Type? Answer { get; set; }

        public List<DynamicDialog> Shown { get; } = new List<DynamicDialog>();

        public DynamicDialog CreateBuilder() => new DynamicDialog(this);
    }

    /// <summary>A dialog and its builder: title, message, buttons and progress as set.</summary>
    public class DynamicDialog
    {
        private readonly DynamicDialogProvider _provider;

        public DynamicDialog(DynamicDialogProvider provider) => _provider = provider;

        public string Title { get; private set; }

        public MessageType MessageType { get; private set; }

        public string Message { get; private set; }

        public string Details { get; set; }

        public List<DialogButton> Buttons { get; } = new List<DialogButton>();

        public IProgressChangeRequested Progress { get; private set; }

        public DynamicDialog SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public DynamicDialog SetMessage(MessageType messageType, string message)
        {
            MessageType = messageType;
            Message = message;
            return this;
        }

        public DynamicDialog AddButtons(params DialogButton[] buttons)
        {
            Buttons.AddRange(buttons);
            return this;
        }

        public DynamicDialog AddProgressBar(IProgressChangeRequested progress, Action<ProgressBarConfiguration> configure)
        {
            Progress = progress;
            configure?.Invoke(new ProgressBarConfiguration());
            return this;
        }

        public DynamicDialog CreateDialog() => this;

        /// <summary>Answers the button set on the provider, else the default or first one; with a progress bar, nothing.</summary>
        public DialogButton ShowDialog()
        {
            _provider.Shown.Add(this);
            Console.WriteLine($"[{MessageType}] {Title}: {Message} {Details} [{string.Join(", ", Buttons.Select(b => b.Text))}]");
            var answer = _provider.Answer != null
                ? Buttons.FirstOrDefault(b => b.ButtonType == _provider.Answer) ?? new DialogButton(_provider.Answer.Value, null)
                : Progress != null ? null : Buttons.FirstOrDefault(b => b.IsDefault) ?? Buttons.FirstOrDefault();
            answer?.Click?.Invoke(this);
            return answer;
        }
    }
}

namespace Sage.PL.Common.Controls.DynamicDialogs.Common
{
    public enum MessageType { Information, Warning, Error }

    public class SummaryInformation
    {
        public SummaryInformation(MessageType messageType, string text, int maxHeight)
        {
            MessageType = messageType;
            Text = text;
            MaxHeight = maxHeight;
        }

        public MessageType MessageType { get; }

        public string Text { get; }

        public int MaxHeight { get; }
    }

    public class DialogButton
    {
        public enum Type { OK, Cancel }

        public DialogButton(Type buttonType, string text)
        {
            ButtonType = buttonType;
            Text = text;
        }

        public static DialogButton OK => new DialogButton(Type.OK, "OK");

        public static DialogButton Cancel => new DialogButton(Type.Cancel, "Anuluj");

        public static DialogButton Break => new DialogButton(Type.Cancel, "Przerwij");

        public Type ButtonType { get; }

        public string Text { get; private set; }

        public bool IsDefault { get; private set; }

        public bool IsPrimary { get; private set; }

        public Action<DynamicDialog> Click { get; private set; }

        public DialogButton SetText(string text)
        {
            Text = text;
            return this;
        }

        public DialogButton SetDefault(bool isDefault)
        {
            IsDefault = isDefault;
            return this;
        }

        public DialogButton SetPrimary(bool isPrimary)
        {
            IsPrimary = isPrimary;
            return this;
        }

        public DialogButton OnClick(Action<DynamicDialog> click)
        {
            Click = click;
            return this;
        }
    }
}

namespace Sage.PL.Common.Controls.DynamicDialogs.Extensions
{
    public static class DynamicDialogProviderExtensions
    {
        public static DialogButton ShowInfoDialog(this IDynamicDialogProvider provider, string title, string message, string details, bool expandDetails) =>
            Show(provider, MessageType.Information, title, message, details);

        public static DialogButton ShowWarningDialog(this IDynamicDialogProvider provider, string title, string message, string details, bool expandDetails) =>
            Show(provider, MessageType.Warning, title, message, details);

        public static DialogButton ShowErrorDialog(this IDynamicDialogProvider provider, string title, Exception exception, SummaryInformation summary = null) =>
            Show(provider, MessageType.Error, title, exception.GetBaseException().Message, summary?.Text);

        public static DialogButton ShowProgressDialog(this IDynamicDialogProvider provider, IProgressChangeRequested progress, string title, string message, Action<ProgressBarConfiguration> configure) =>
            provider.CreateBuilder().SetTitle(title).SetMessage(MessageType.Information, message).AddProgressBar(progress, configure).CreateDialog().ShowDialog();

        private static DialogButton Show(IDynamicDialogProvider provider, MessageType messageType, string title, string message, string details)
        {
            var dialog = provider.CreateBuilder().SetTitle(title).SetMessage(messageType, message).AddButtons(DialogButton.OK);
            dialog.Details = details;
            return dialog.CreateDialog().ShowDialog();
        }
    }
}

namespace Sage.PL.Common.Tools
{
    public static class ExceptionExtensions
    {
        /// <summary>The exception's message, cut to <paramref name="maxLength"/> characters.</summary>
        public static string GetMessage(this Exception exception, int maxLength) => Cut(exception.Message, maxLength);

        /// <summary>The messages of the exception and its inner exceptions, cut to <paramref name="maxLength"/> characters.</summary>
        public static string GetAllMessages(this Exception exception, int maxLength)
        {
            var messages = new List<string>();
            for (var e = exception; e != null; e = e.InnerException)
            {
                messages.Add(e.Message);
            }
            return Cut(string.Join(" ", messages), maxLength);
        }

        private static string Cut(string text, int maxLength) => text.Length > maxLength ? text.Substring(0, maxLength) : text;
    }
}
