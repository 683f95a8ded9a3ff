using anyPDF.Models;
using System;
using System.Collections.Generic;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Asks for the master password twice and, in advanced mode, for a user password and the
    /// permissions. The check boxes write straight into Protection; the passwords are copied in on
    /// Ok, since a PasswordBox cannot be bound.
    /// </summary>
    public partial class DocumentProtectionDialog : Window
    {
        private DocumentProtection protection;

        public DocumentProtection Protection
        {
            get { return protection; }
        }

        public DocumentProtectionDialog(DocumentProtection documentProtection)
        {
            InitializeComponent();
            protection = documentProtection;
            DataContext = protection;
        }

        /// <summary>
        /// Lists what is wrong with the passwords typed in: an empty master password, or a
        /// repetition that differs from it. An empty user password is allowed: the master password
        /// then stands for it.
        /// </summary>
        private List<string> CheckPasswords()
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(masterPassword.Password))
            {
                errors.Add(Tools.Language.Instance["DialogDocumentProtectionErrorMasterPasswordNotValid"]);
            }
            if (masterPassword.Password != masterRepetition.Password)
            {
                errors.Add(Tools.Language.Instance["DialogDocumentProtectionErrorMasterPasswordNotRepeated"]);
            }
            return errors;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            var errors = CheckPasswords();
            if (errors.Count > 0)
            {
                errorText.Text = string.Join(Environment.NewLine, errors);
                return;
            }
            protection.OwnerPassword = masterPassword.Password;
            protection.UserPassword = protection.AdvancedConfig ? userPassword.Password : "";
            DialogResult = true;
        }
    }
}
