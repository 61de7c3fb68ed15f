/*
 * Backs the license activation window. It exposes the key text, a status line and a busy flag, and
 * CanActivate combines them so that activation is offered only for a non-blank key while no
 * attempt is running. The constructor pre-fills any stored key and reports whether it still
 * verifies, and ActivateAsync runs the check off the UI thread.
 */
using System;
using System.Threading.Tasks;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels;

public class ActivationViewModel : ViewModelBase
{
    private string _licenseKey = string.Empty;
    private string _statusMessage = string.Empty;
    private bool _isBusy;

    public string LicenseKey
    {
        get => _licenseKey;
        // CanActivate is computed, so its change is raised here and in IsBusy whenever an input it
        // reads has changed.
        set { if (Set(ref _licenseKey, value)) OnPropertyChanged(nameof(CanActivate)); }
    }

    public string StatusMessage { get => _statusMessage; private set => Set(ref _statusMessage, value); }
    public bool IsBusy { get => _isBusy; private set { if (Set(ref _isBusy, value)) OnPropertyChanged(nameof(CanActivate)); } }
    public bool CanActivate => !IsBusy && !string.IsNullOrWhiteSpace(LicenseKey);

    public RelayCommand ActivateCommand { get; }
    public RelayCommand CloseCommand { get; }

    public event Action? RequestClose;

    public ActivationViewModel()
    {
        ActivateCommand = new RelayCommand(async () => await ActivateAsync(), () => CanActivate);
        CloseCommand    = new RelayCommand(() => RequestClose?.Invoke());

        var existing = LicenseService.StoredKey();
        if (!string.IsNullOrEmpty(existing))
        {
            // Written to the field directly, since no view is bound yet during construction.
            _licenseKey = existing;
            StatusMessage = LicenseService.IsLicensed()
                ? "Pro is active on this machine."
                : "A key is saved but couldn't be verified. Re-activate below.";
        }
        else
        {
            StatusMessage = "Enter the license key from your purchase email.";
        }
    }

    private async Task ActivateAsync()
    {
        IsBusy = true;
        StatusMessage = "Verifying…";
        try
        {
            // Task.Run keeps verification off the UI thread. The await resumes on the caller's
            // context, so the status updates below run on the thread that started the command.
            var ok = await Task.Run(() => LicenseService.Activate(LicenseKey));
            StatusMessage = ok
                ? "Activated — Pro features are now unlocked. You can close this window."
                : "That key couldn't be verified. Check it and try again, or email support@vendor.example.";
        }
        catch
        {
            // Any exception from Activate, not only a network failure, ends with this message. The
            // finally block always clears IsBusy so another attempt can be made.
            StatusMessage = "Couldn't reach the license server. Check your internet connection and try again.";
        }
        finally
        {
            IsBusy = false;
        }
    }
}
