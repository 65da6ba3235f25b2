/*
 * Runs the login screen. The login command checks credentials online through the client. When
 * offline, it checks them against the most recently stored user by comparing a salted PBKDF2 hash.
 * It then saves the user and company users locally and, for an active user, syncs before opening
 * the main page. The other commands push registration, password reset, policy and log pages
 * through Navigation, which must be set before any command runs. Credentials come from the view's
 * static entry fields.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using TorreNex.Helper;
using TorreNex.Models;
using TorreNex.LocalDB;
using TorreNex.Services;
using TorreNex.Services.Client;
using TorreNex.Services.RestResponse;
using TorreNex.Views;
using Xamarin.Forms;
using System;
using System.Security.Cryptography;

namespace TorreNex.ViewModels {
	public class Login
	{
		//Navigation for View
		public INavigation Navigation;
		public Views.Login _login;
		/// <summary>
		/// Static, so the last accepted user stays reachable from other code; its passwordhash is
		/// replaced with a fresh salted hash of the typed password.
		/// </summary>
		public static Users user;

		public Login()
		{
			// Ensures the local database exists before any command reads or writes users.
			SqliteDB.CreateDBIfNotExists();
		}

		~Login() 
		{
			MessagingCenter.Unsubscribe<Users>(this, "TRYLOGIN");
		}

		private async void OnLoggedIn()
		{
			bool SyncSuccess = false;

			using (UserDialogs.Instance.Loading("Synchronizing...", null, null, true, MaskType.Black))
			{
				if (CrossConnectivity.Current.IsConnected)
				{
					Runtime.SyncLog = "";

					SyncSuccess = await SyncData.SyncUp();

					// Sync down runs only after a successful sync up; offline counts as success,
					// so the main page opens on local data.
					if (SyncSuccess)
						SyncSuccess = await SyncData.SyncDown();
				}
				else
					SyncSuccess = true;
			}

			if (SyncSuccess)
				await Navigation.PushAsync(new Views.Main(DBMethods.GetUser()), false);
			else
			{
				// A failed sync with no recorded error message still opens the main page; only a
				// message keeps the user here.
				if (string.IsNullOrEmpty(Runtime.LastErrorMessage))
					await Navigation.PushAsync(new Views.Main(DBMethods.GetUser()), false);
				else
					UserDialogs.Instance.Alert(Runtime.LastErrorMessage, "Error", null);
			}
		}

		/// <summary>
		/// A salted hash of the password, kept with the user at each login so that an offline login
		/// can check the password; the salt is read from the stored hash, or made new.
		/// </summary>
		static string PasswordHash(string password, string stored = null)
		{
			// The salt is the Base64 text before ':' in the stored value. Example: 16 salt bytes
			// give 24 characters and the 32-byte key gives 44, so the result has 69 characters,
			// and rehashing with it reproduces it only for the same password.
			byte[] salt = stored == null ? RandomNumberGenerator.GetBytes(16) : Convert.FromBase64String(stored.Split(':')[0]);
			return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 100000, HashAlgorithmName.SHA256, 32));
		}

		public void TryLogin(TorreNex.Models.Users dummy)
		{
			// Proceeds only for a stored user whose status ranks above Inactive.
			if (DBMethods.GetUser().status > UserStatus.Inactive)
				OnLoggedIn();
		}

		public Command LoginPress
		{
			get
			{
				return new Command(async () =>
				{
					_login = Views.Login._login;

					string username = Views.Login._usernameEntry.Text;
					string password = Views.Login._passwordEntry.Text;

					InitialResponse initialResponse;

					if (CrossConnectivity.Current.IsConnected)
					{
						using (UserDialogs.Instance.Loading("Logging In...", null, null, true, MaskType.Black))
						{
							initialResponse = await GetClient.Login(username, password);
						}
					}
					else if (username != null && DBMethods.RecentUser() is Users recent && recent.email.ToLower() == username.ToLower()
						&& recent.passwordhash != null && PasswordHash(password, recent.passwordhash) == recent.passwordhash)
					{
						// Offline login needs the typed name to match the recent user's email
						// case-insensitively and the password to rehash to its stored hash; cached
						// token and company users fill the reply.
						initialResponse = new InitialResponse
						{
							data = new UserData
							{
								userrs = recent,
								companyuserrs = DBMethods.GetAllCompanyUsers()
							},
							success = true,
							message = "Offline authenticated",
							token = recent.apitoken
						};
					}
					else
					{
						// Offline with no match or no stored hash leads to the failure prompt.
						initialResponse = new InitialResponse();
						initialResponse.success = false;
					}

					if (initialResponse.success == false)
					{
						var alertConfig = new ConfirmConfig 
						{ 
							OkText = "Register",
							CancelText = "Cancel",
							Message = "Unknown username or password",
							Title = "Error"
						};
						
						if (await UserDialogs.Instance.ConfirmAsync(alertConfig)) 
							await Navigation.PushAsync(new Views.NewRegistration(), false);
						
						return; 
					}

					user = initialResponse.data.userrs;
					// A new salt is made on every login, so the stored hash changes even for an
					// unchanged password.
					user.passwordhash = PasswordHash(password);

					if (user.status == UserStatus.Active)
					{
						bool setSuccess = DBMethods.SetUser(user);

						// An empty company list leaves saved company users untouched; setSuccess
						// stays false once any save fails.
						if (initialResponse.data.companyuserrs.Count > 0)
							setSuccess = setSuccess && DBMethods.SetCompanyUsers(initialResponse.data.companyuserrs);

						if (setSuccess)
							OnLoggedIn();
						else
							UserDialogs.Instance.Alert("User information could not be updated", "Error", null);
					}
					else if (user.status == UserStatus.Inactive)
					{
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert("Your user profile status is inactive and you cannot be logged in. Please call your system administrator to unlock your profile", "Error", null);
					}
				});
			}
		}

		public Command TapRegister
		{
			get
			{
				return new Command(() =>
				{
					Navigation.PushAsync(new Views.NewRegistration(), false);
				});
			}
		}

		public Command TapForgotPassword
		{
			get
			{
				return new Command(() =>
				{
					Navigation.PushAsync(new Views.ResetPassword(), false);
				});
			}
		}

		public Command TapPrivacyPolicy
		{
			get
			{
				return new Command(async () =>
				{
					using (UserDialogs.Instance.Loading("Getting Policy...", null, null, true, MaskType.Black))
					{
						try
						{
							var policy = await GetClient.GetPolicy();

							// Empty content is treated like a failed request and reported as a
							// connection problem.
							if (policy.data.content == "")
								throw new Exception();

							await Navigation.PushAsync(new Views.PrivacyPolicy(policy.data.content), false);
						}
						catch
						{
							UserDialogs.Instance.HideLoading();
							UserDialogs.Instance.Alert("Please connect to the internet.", "Error", null);
						}
					}
				});
			}
		}

		public Command TapVersionCode
		{
			get
			{
				return new Command(async () =>
				{
					await Navigation.PushModalAsync(new ViewLogPage(), false);
				});
			}
		}
	}
}
