/*
 * Lists every stored document and writes changes straight to the database through
 * DbContext.Session. Construction loads all documents. A revision dialog can be opened whose
 * closing handler inserts the returned document. Insert and update both write to the session, and
 * insert also adds the document to the bound list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Input;
using DataAcess;
using MisaFen.Annotations;
using MisaFen.Model;
using MisaFen.View;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
    [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class DocumentViewModel : BaseViewModel
    {
        private ObservableCollection<Document> _documentList;

        public DocumentViewModel()
        {
            DropCommand = new DelegateCommand(Drop);
            PokusCommand = new DelegateCommand(PokusOzmenu);
            LoadAllDocument();
        }

        public ObservableCollection<Document> DocumentList
        {
            get => _documentList;
            private set
            {
                _documentList = value;
                OnPropertyChanged(nameof(DocumentList));
            }
        }


        public ICommand PokusCommand { get; }

        public ICommand DropCommand { get; set; }

        private async void ExecuteRunDialog(Document newDocument)
        {
            // The dialog opens in the host named RootDialog, and ClosingEventHandler receives its
            // result.
            await DialogHost.Show(new AddRevizeView(), "RootDialog", null,
                ClosingEventHandler);
        }

        private void ClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            var doc = eventArgs.Parameter as Document;
            // A close without a Document parameter, such as a cancel, does nothing.
            if (doc == null)
                return;
            try
            {
                InsertDocument(doc);
            }
            catch (Exception e)
            {
                ExecuteErrorRunDialog(e.Message);
                // On an insert error the close is cancelled, so the dialog stays open while the
                // error dialog is shown.
                eventArgs.Cancel();
            }
        }

        private async void ExecuteErrorRunDialog(string message)
        {
            var view = new ErrorDialog {DataContext = new ErrorDialogViewModel(message)};
            await DialogHost.Show(view, "RootErrorDialog");
        }

        private void Drop(object o)
        {
            // Only drag events that carry file paths are read; anything else is ignored.
            var data = o as DragEventArgs;
            if (data != null)
                if (data.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    var files = (string[]) data.Data.GetData(DataFormats.FileDrop);
                }
        }

        
        /// <summary>
        /// Takes the first listed document, gives it a fixed name and saves it. First throws when
        /// the list is empty.
        /// </summary>
        private void PokusOzmenu(object o)
        {
            var f = DocumentList.First();
            f.Name = "11111111";
            DocumentUpdate(f);
        }

        public void InsertDocument(Document doc)
        {
            // The database write comes first, so if it throws the visible list is not changed.
            DbContext.Session.Add(doc);
            DocumentList.Add(doc);
        }

        public void LoadAllDocument()
        {
            DocumentList = new ObservableCollection<Document>(DbContext.Session.All<Document>());
        }

        public void DocumentUpdate([NotNull] Document doc)
        {
            // A null document fails here, before it reaches the session.
            if (doc == null) throw new ArgumentNullException(nameof(doc));
            DbContext.Session.Update(doc);
        }
    }
}
