/*
 * Shows compiler and runtime errors in a three-column list view (description, line, file), and a
 * double-click jumps to the error's place in the editor. The list view's items come from an
 * observable collection of private row wrappers, so clearing and adding to that collection is all
 * it takes to refresh the display. ShowCompilationEvents keeps only error events, sorts them and
 * replaces the list. ShowRuntimeError replaces the list with a single error and brings the panel
 * forward with a status message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Common;
using Common.Languages;
using Interpreter.Compilation.Events;
using Error = Interpreter.Compilation.Events.Error;
using Common.Documents;

namespace ProgrammingStudio.Gui {
    internal class ErrorList : Grid{
        /* cannot use MyListView because a GridView is used
         * cannot use WorkspaceItemsControl because it uses listbox and not listview 
         * simply changing the Template property in a ListBox doesn't work (it looks ugly).
         */
        private ListView listView;
        /// <summary>
        /// Bound as the list view's ItemsSource in the constructor; updates go through this
        /// collection, not through the list view's Items.
        /// </summary>
        private ObservableCollection<IView> errorList;
        private ApplicationWindow applicationWindow;

        internal ErrorList(ApplicationWindow applicationWindow) {
            this.applicationWindow = applicationWindow;
            this.errorList = new ObservableCollection<IView>();
            Binding listViewBinding = new Binding();
            listViewBinding.Source = this.errorList;
            this.listView = new ListView();
            this.listView.View = CreateGridView();
            this.listView.MouseDoubleClick += OnMouseDoubleClick;
            this.listView.SetBinding(ListView.ItemsSourceProperty, listViewBinding);
            this.Children.Add(this.listView);
        }

        /// <summary>
        /// Acts only when an error row is selected; with nothing selected, or an error without an
        /// interval, nothing happens.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            ErrorView errorView = listView.SelectedItem as ErrorView;
            if (errorView != null) {
                Error error = errorView.Error;
                if (error.TextInterval != null){
                    if (!error.TextInterval.IsEmpty) {
                        // select reference
                        applicationWindow.NavigateTo(error.TextInterval.Path, error.TextInterval.Start);
                    } else {
                        // select path but not reference
                        if (error.TextInterval.Path != null) {
                            applicationWindow.NavigateTo(error.TextInterval.Path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Columns bind by property name on each row object at runtime, so Filename is found on
        /// ErrorView even though IView does not declare it. Headers are bound to language keys, not
        /// fixed text.
        /// </summary>
        private GridView CreateGridView() {
            GridView view = new GridView();
            view.AllowsColumnReorder = false;
            GridViewColumn descriptionColumn = new GridViewColumn();
            descriptionColumn.DisplayMemberBinding = new Binding("Description");
            descriptionColumn.Width = 500;
            new LDependencyPropertyBinding(descriptionColumn, GridViewColumn.HeaderProperty, "tabs.errors.description");
            view.Columns.Add(descriptionColumn);
            GridViewColumn lineColumn = new GridViewColumn();
            lineColumn.DisplayMemberBinding = new Binding("Line");
            new LDependencyPropertyBinding(lineColumn, GridViewColumn.HeaderProperty, "tabs.errors.line");
            lineColumn.Width = 50;
            view.Columns.Add(lineColumn);
            GridViewColumn fileColumn = new GridViewColumn();
            fileColumn.DisplayMemberBinding = new Binding("Filename");
            new LDependencyPropertyBinding(fileColumn, GridViewColumn.HeaderProperty, "tabs.errors.filename");
            fileColumn.Width = 200;
            view.Columns.Add(fileColumn);
            return view;
        }

        /// <summary>
        /// Replaces the whole list; earlier compilation or runtime errors are cleared first.
        /// </summary>
        internal void ShowCompilationEvents(List<Event> events) {
            this.errorList.Clear();
            List<Error> errors = new List<Error>();
            foreach (Event ev in events) {
                if (ev is Error) {
                    Error err = (Error) ev;
                    // Errors with the NotSpecified id are dropped, except when the error is the only
                    // event, so a lone unknown error still shows up.
                    if (err.Id != ErrorId.NotSpecified || events.Count == 1) {
                        errors.Add(err);
                    }
                }
            }
            // Sorted with the Error type's own ordering before wrapping, so the display order does
            // not follow the order of the events.
            errors.Sort();
            foreach (Error error in errors) {
                this.errorList.Add(new ErrorView(error));
            }
        }

        /// <summary>
        /// Unlike the compilation path, this also brings the errors panel forward and sets the
        /// status message itself.
        /// </summary>
        internal void ShowRuntimeError(Error error) {
            this.errorList.Clear();
            this.errorList.Add(new ErrorView(error));
            applicationWindow.ErrorsToFront();
            applicationWindow.SetStatusMessage(LanguageBase.I["status-messages.runtime-error"]);
        }

        private interface IView {
            string Description { get; }
            string Line { get; }
        }

        /// <summary>
        /// Read-only row over one Error: the grid reads Description, Line and Filename from it, and
        /// the double-click handler gets the Error back through the Error property.
        /// </summary>
        private class ErrorView : IView {
            private Error error;
            internal ErrorView(Error error) {
                this.error = error;
            }
            public Error Error{
                get { return this.error; } 
            }
            public string Description{
                get { return error.GetMessage(); }
            }
            /// <summary>
            /// Counted from one, as the editor's line numbers. Shows "-" when there is no interval
            /// or it is empty, matching the case where double-click cannot jump to a line.
            /// </summary>
            public string Line{
                get {
                    if (error.TextInterval != null && !error.TextInterval.IsEmpty){
                        return (error.TextInterval.Start.Line + 1).ToString();
                    }else{
                        return "-";
                    }
                }
            }
            /// <summary>
            /// Shows only the last name of the path, without its folders; a missing interval or
            /// path shows "-".
            /// </summary>
            public string Filename {
                get {
                    if (error.TextInterval != null && error.TextInterval.Path != null) {
                        return Path.GetFileName(error.TextInterval.Path);
                    } else {
                        return "-";
                    }
                }
            }
        }
    }
}
