using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;

using TachiFoxLib.Models;
using TachiFoxLib.Models.SmartCard;
using TachiFox.Properties.Resx.TFPro;

namespace TachiFox.GUI.ViewData.UserControlData
{
	/// <summary>
	/// Form used to register a company card for a known chip IC number. Validation runs through the
	/// string indexer.
	/// </summary>
	public class ManageCompanyCardViewData: BaseViewData
	{
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		#region Private Fields

		private string _chipIcNumber;
		private RelayCommand _saveCommand;
		private RelayCommand _cancelCommand;
		private int _cardIssuingMemberState;
		private string _cardNumber;
		private string _cardIssuingAuthorityName;
		private DateTime _cardIssueDate;
		private DateTime _cardValidityBegin;
		private DateTime _cardExpiryDate;
		private string _companyName;
		private string _companyAddress;
		private string _cardHolderPreferredLanguage;

		private Dictionary<string, string> _languages;
		private Dictionary<int, string> _countries;

		#endregion // Fields

		#region Constructors

		public ManageCompanyCardViewData(String chipICNumber)
		{
			this._chipIcNumber = chipICNumber;

			this.ErrorDictionary = new Dictionary<String, String>();

			// Keys are language codes stored on the card; values are display names.
			this.Languages = new Dictionary<string, string>
			{ 
				{ "de", "Deutsch" }, 
				{ "fr", "Français" }, 
				{ "it", "Italiano" } 
			};
			// The keys are member-state codes used for CardIssuingMemberState; values are display
			// names. The dictionary is not in key order.
			this.Countries = new Dictionary<int, string>
			{
				{ 10, "Schweiz" }, 
				{ 1, "Österreich" }, 
				{ 13, "Deutschland" }, 
				{ 17, "Frankreich" }, 
				{ 26, "Italien" } 
			};
		}

		#endregion // Constructors

		#region Properties, Commands

		/// <summary>Get the cancel command to close this page.</summary>
		/// <value>Get the cancel command to close this page.</value>
		public ICommand CancelCommand
		{
			get
			{
				return this._cancelCommand
					?? (this._cancelCommand = new RelayCommand(param => this.Cancel()));
			}
		}

		/// <summary>Get the Save command to save and update all changes.</summary>
		/// <value>Get the Save command to save and update all changes.</value>
		public ICommand SaveCommand
		{
			get
			{
				return this._saveCommand
					?? (this._saveCommand = new RelayCommand(param => this.Save(), param => this.CanSave));
			}
		}

		/// <summary>
		/// WPF calls this indexer for each bound property. Besides returning the message, it keeps
		/// ErrorDictionary in sync, and IsValid and CanSave depend on it. Bound names not listed
		/// here throw.
		/// </summary>
		public override string this[string propertyName]
		{
			get 
			{
				String error = null;

				switch(propertyName)
				{
					case "CardIssuingMemberState":
						if(this.CardIssuingMemberState <= 0)
						{
							error = "Land der Ausstellenden Behörde kann nicht leer sein";
						}
						break;
					case "CardNumber":
						if(String.IsNullOrEmpty(this.CardNumber))
						{
							error = "Kartennummer kann nicht leer sein.";
						}
						else if(this.CardNumber.Length != 16)
						{
							error = "Kartennummer muss genau 16 Zeichen enthalten";
						}
						break;
					case "CompanyName":
						if(String.IsNullOrEmpty(this.CompanyName))
						{
							error = "Firmenname kann nicht leer sein!";
						}
						break;
					case "CardExpiryDate":
						// An unset date is DateTime.MinValue. The later range check can replace
						// this message with its own.
						if(this.CardExpiryDate.Equals(DateTime.MinValue))
						{
							error = "Bitte geben Sie ein Gültiges Datum ein.";
						}

						// An expiry on the same day as the validity begin is accepted.
						if(this.CardExpiryDate < this.CardValidityBegin)
						{
							error = "Ablaufdatum muss nach Gültigkeisdatum liegen.";
						}
						break;
					case "CardIssuingAuthorityName":
						if(String.IsNullOrEmpty(this.CardIssuingAuthorityName))
						{
							error = "Ausstellende Behörde kann nicht leer sein";
						}
						break;
					case "CardValidityBegin":
						if(this.CardValidityBegin.Equals(DateTime.MinValue))
						{
							error = "Bitte Überprüfen Sie das Gültigkeitsdatum";
						}
						break;
					case "CompanyAddress":
						if(String.IsNullOrEmpty(this.CompanyAddress))
						{
							error = "Firmenadresse kann nicht leer sein";
						}
						break;
					case "CardHolderPreferredLanguage":
						if(String.IsNullOrEmpty(this.CardHolderPreferredLanguage))
						{
							error = "Bitte Sprache auswählen";
						}
						break;
					default:
						throw new ArgumentException("Unrecognized property: " + propertyName);
				}

				// Only one message is kept per property. If the message changes while the error
				// remains, the stored text stays the first one.
				if(error != null && !this.ErrorDictionary.ContainsKey(propertyName))
				{
					this.ErrorDictionary.Add(propertyName, error);
				}

				if(error == null && this.ErrorDictionary.ContainsKey(propertyName))
				{
					this.ErrorDictionary.Remove(propertyName);
				}

				return error;
			}
		}

		#endregion // Properties, Commands

		#region Privates and Methodes

		private Dictionary<String, String> ErrorDictionary { get; set; }

		private void Cancel()
		{
            logger.Info("Abbruch Supportdaten erstellen. Vorgang wurde vom Benutzer abgebrochen!");

			this.Close();
		}

		private void Save()
		{
			CardDBManager manager = new CardDBManager();
			// CardIssueDate is filled from CardValidityBegin; the CardIssueDate property is not
			// used here.
			DBCard card = new DBCard
			{
				CardChipIC = this._chipIcNumber,
				CardExpiryDate= this.CardExpiryDate,
				CardIssuingAuthorityName = this.CardIssuingAuthorityName,
				CardIssuingMemberState = this.CardIssuingMemberState,
				CardNumber = this.CardNumber,
				CardIssueDate = this.CardValidityBegin,
				CardValidityBegin = this.CardValidityBegin,
				CompanyAddress = this.CompanyAddress,
				CompanyName = this.CompanyName,
				CardHolderPreferredLanguage = this.CardHolderPreferredLanguage
			};
			manager.SaveCard(card);

			this.Close();
		}

		#endregion // Privates

		#region Validation

		/// <summary>Returns true if this object has no property data validation errors.</summary>
		public bool IsValid
		{
			// This only reflects properties the binding engine has already validated. Fields that
			// were never validated do not count as errors.
			get { return this.ErrorDictionary.Count == 0; }
		}

		/// <summary>Gets a value indicating whether this instance can save.</summary>
		/// <value><c>true</c> if this instance can save; otherwise, <c>false</c>.</value>
		public bool CanSave { get { return IsValid; } }

		#endregion // Validation

		#region Data Properties

		/// <summary>Gets or sets the card issuing member state.</summary>
		/// <value>The card issuing member state.</value>
		public int CardIssuingMemberState
		{
			get { return this._cardIssuingMemberState; }
			set
			{
				this._cardIssuingMemberState = value;
				base.OnPropertyChanged("CardIssuingMemberState");
			}
		}

		/// <summary>Gets or sets the card number.</summary>
		/// <value>The card number.</value>
		public string CardNumber
		{
			get { return this._cardNumber; }
			set
			{
				this._cardNumber = value;
				base.OnPropertyChanged("CardNumber");
			}
		}

		/// <summary>Gets or sets the name of the card issuing authority.</summary>
		/// <value>The name of the card issuing authority.</value>
		public string CardIssuingAuthorityName
		{
			get { return this._cardIssuingAuthorityName; }
			set
			{
				this._cardIssuingAuthorityName = value;
				base.OnPropertyChanged("CardIssuingAuthorityName");
			}
		}

		/// <summary>Gets or sets the card issue date.</summary>
		/// <value>The card issue date.</value>
		public DateTime CardIssueDate
		{
			get { return this._cardIssueDate; }
			set
			{
				this._cardIssueDate = value;
				base.OnPropertyChanged("CardIssueDate");
			}
		}

		/// <summary>Gets or sets the card validity begin.</summary>
		/// <value>The card validity begin.</value>
		public DateTime CardValidityBegin
		{
			get { return this._cardValidityBegin; }
			set
			{
				this._cardValidityBegin = value;
				base.OnPropertyChanged("CardValidityBegin");
				// The expiry date is checked against the validity begin.
				base.OnPropertyChanged("CardExpiryDate");
			}
		}

		/// <summary>Gets or sets the card expiry date.</summary>
		/// <value>The card expiry date.</value>
		public DateTime CardExpiryDate
		{
			get { return this._cardExpiryDate; }
			set
			{
				this._cardExpiryDate = value;
				base.OnPropertyChanged("CardExpiryDate");
			}
		}

		/// <summary>Gets or sets the name of the company.</summary>
		/// <value>The name of the company.</value>
		public string CompanyName
		{
			get { return this._companyName; }
			set
			{
				this._companyName = value;
				base.OnPropertyChanged("CompanyName");
			}
		}

		/// <summary>Gets or sets the company address.</summary>
		/// <value>The company address.</value>
		public string CompanyAddress
		{
			get { return this._companyAddress; }
			set
			{
				this._companyAddress = value;
				base.OnPropertyChanged("CompanyAddress");
			}
		}

		/// <summary>Gets or sets the card holder preferred language.</summary>
		/// <value>The card holder preferred language.</value>
		public string CardHolderPreferredLanguage
		{
			get { return this._cardHolderPreferredLanguage; }
			set
			{
				this._cardHolderPreferredLanguage = value;
				base.OnPropertyChanged("CardHolderPreferredLanguage");
			}
		}

		/// <summary>Gets or sets the Languages.</summary>
		/// <value>The convert languages.</value>
		public Dictionary<String, String> Languages
		{
			get { return this._languages; }
			set
			{
				this._languages = value;
				base.OnPropertyChanged("Languages");
			}
		}

		/// <summary>Gets or sets the countries.</summary>
		/// <value>The convert countries.</value>
		public Dictionary<int, String> Countries
		{
			get { return this._countries; }
			set
			{
				this._countries = value;
				base.OnPropertyChanged("Countries");
			}
		}

		#endregion // Data Properties
	}
}
