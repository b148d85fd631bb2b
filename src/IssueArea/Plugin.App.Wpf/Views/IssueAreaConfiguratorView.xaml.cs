/*
 * A WPF view bound to IssueAreaConfiguratorViewModel through DataContext that implements
 * ReactiveUI's IViewFor, so a resolver can attach the view model, and that runs the view model's
 * LoadConfigCommand each time the control is loaded.
 */
using System;
using System.Windows.Controls;
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Окно конфигуратора зон выдачи; при показе загружает настройки
    /// </summary>
    public partial class IssueAreaConfiguratorView : UserControl, IViewFor<IssueAreaConfiguratorViewModel>
    {
        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public IssueAreaConfiguratorView()
        {
            InitializeComponent();
            // Subscribe is needed because the command's Execute observable does nothing until
            // subscribed. If no view model is set when Loaded fires, nothing loads, and a control
            // that is loaded again reloads the config.
            Loaded += (_, _) => ViewModel?.LoadConfigCommand.Execute().Subscribe();
        }

        #endregion

        /// <inheritdoc />
        public IssueAreaConfiguratorViewModel ViewModel
        {
            get => DataContext as IssueAreaConfiguratorViewModel;
            set => DataContext = value;
        }

        /// <inheritdoc />
        object IViewFor.ViewModel
        {
            get => ViewModel;
            // An object of another type throws InvalidCastException here, while null passes and
            // clears DataContext.
            set => ViewModel = (IssueAreaConfiguratorViewModel)value;
        }
    }
}
