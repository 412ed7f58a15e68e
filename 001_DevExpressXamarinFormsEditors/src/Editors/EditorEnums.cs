namespace DevExpress.XamarinForms.Editors {
	public enum FilterMode {
		/// <summary>
		/// Needed prefixString char's to be exactly the same as item's prefix.
		/// </summary>
		StartsWith,
		/// <summary>
		/// Needed prefixString char's to be exactly the same as item's postfix.
		/// </summary>
		EndsWith,
		/// <summary>
		/// Needed prefixString char's to be exactly the same as any substring in item's string.
		/// </summary>
		Contains,
	}
	public enum AutoCompleteEditTextChangeReason {
		UserInput,
		ProgrammaticChange,
		SuggestionChosen
	}
	/// <summary>
	/// Members are numbered by position, so None is 0 and the default. Inserting a member shifts
	/// every later value.
	/// </summary>
	public enum AutofillContentType {
		None,
		// Universal content types
		/// <summary>
		/// Provide this content type when the content being filled is a login-related username. A username could be an email address, phone number, or some other identifier. This is a value auth services advertises it can accept as a username.
		/// </summary>
		Username,
		/// <summary>
		/// Provide this content type when the content being filled is an email address.
		/// </summary>
		EmailAddress,
		/// <summary>
		/// Provide this content type when the content being filled is a credit card number.
		/// </summary>
		CreditCardNumber,
		/// <summary>
		/// Provide this content type when the content being filled is a full name.
		/// </summary>
		Name,
		/// <summary>
		/// Provide this content type when the content being filled is a middle name.
		/// </summary>
		MiddleName,
		/// <summary>
		/// Provide this content type when the content being filled is a family name.
		/// </summary>
		FamilyName,
		/// <summary>
		/// Provide this content type when the content being filled is a given name.
		/// </summary>
		GivenName,
		/// <summary>
		/// Provide this content type when the content being filled is a prefix before a name, like Mr, Mrs, Dr, etc.
		/// </summary>
		NamePrefix,
		/// <summary>
		/// Provide this content type when the content being filled is a suffix after a name, like Jr., Sr, III, etc.
		/// </summary>
		NameSuffix,
		/// <summary>
		/// Provide this content type when the content being filled is a phone number.
		/// </summary>
		PhoneNumber,
		/// <summary>
		/// Provide this content type when the content being filled is a one time code or pin that doesn't necessarily have to be restricted to numbers.
		/// </summary>
		OneTimeCode,
		/// <summary>
		/// Provide this content type when the content being filled is a postal code.
		/// </summary>
		PostalCode,
		/// <summary>
		/// Provide this content type when the content being filled is a street address.
		/// </summary>
		AddressStreet,
		/// <summary>
		/// Provide this content type when the content being filled is a city address.
		/// </summary>
		AddressCity,
		/// <summary>
		/// Provide this content type when the content being filled is a state address.
		/// </summary>
		AddressState,
		/// <summary>
		/// Provide this content type when the content being filled is a country address.
		/// </summary>
		AddressCountry,
		// Platform specific content types
		AndroidBirthDate,
		AndroidBirthDay,
		AndroidBirthMonth,
		AndroidBirthYear,
		AndroidCreditCardExpirationDate,
		AndroidCreditCardExpirationDay,
		AndroidCreditCardExpirationMonth,
		AndroidCreditCardExpirationYear,
		AndroidCreditCardSecurityCode,
		AndroidGender,
		AndroidNewUsername,
		AndroidMiddleNameInitial,
		AndroidPhoneCountryCode,
		AndroidPhoneNational,
		AndroidPhoneNumberDevice,
		AndroidAddress,
		AndroidAddressExtendedAddress,
		AndroidAddressExtendedPostalCode,
		IOSAddressCityAndState,
		IOSAddressStreetLine1,
		IOSAddressStreetLine2,
		IOSAddressSublocality,
		IOSJobTitle,
		IOSLocation,
		IOSNickname,
		IOSOrganizationName,
		IOSUrl
	}
	public enum CornerMode {
		Round,
		Cut
	}
	public enum CheckBoxPosition {
		Start,
		Top,
		End,
		Bottom
	}
	public enum IconHorizontalPosition {
		Left,
		Right
	}
	enum IconType {
		Start,
		End,
		Error,
		Clear,
		Date,
		Time,
		DropDown,
		DropUp,
		Submit,
		IncValue,
		DecValue,
		ShowPassword,
		HidePassword
	}
	public enum LoadingProgressMode {
		Auto,
		Manual
	}
	public enum OverflowMode {
		None,
		LimitInput
	}
	public enum BoxMode {
		/// <summary>
		/// Numbering starts at 1, so default(BoxMode) is 0, which matches no named member.
		/// </summary>
		Outlined = 1,
		Filled = 2
	}
	/// <summary>
	/// Never is 0, so an unset value hides the icon.
	/// </summary>
	public enum IconVisibility {
		Never,
		Always,
		Auto
	}
	/// <summary>
	/// Password has no counterpart in AutofillContentType.
	/// </summary>
	public enum PasswordAutofillContentType {
		None,
		Password
	}
	/// <summary>
	/// Auto is last, so default(TimeFormatMode) is HourFormat12, not Auto.
	/// </summary>
	public enum TimeFormatMode {
		HourFormat12,
		HourFormat24,
		Auto
	}
	public enum UpDownIconAlignment {
		Start,
		End,
		Both
	}
	/// <summary>
	/// Member names repeat AutofillContentType names, but the numbers differ: AndroidBirthDate is 1
	/// here and 17 there. Convert by name, not by casting.
	/// </summary>
	public enum DateAutofillContentType {
		None,
		AndroidBirthDate,
		AndroidCreditCardExpirationDate
	}
}
