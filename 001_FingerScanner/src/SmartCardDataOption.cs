/*
 * Chooses between storing an existing or a new user record on a smartcard.
 */
using System.Security;

public enum SmartCardDataOption
	{
	StoreExistingUserRecord,
	StoreNewUserRecord
	}
