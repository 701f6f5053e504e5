/*
 * Chooses between adding a record to a smartcard and overwriting one there.
 */
using System.Security;

public enum UserRecordOption
	{
	AddToSmartCard,
	OverwriteOnSmartCard
	}
