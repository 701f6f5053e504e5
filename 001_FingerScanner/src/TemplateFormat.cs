/*
 * Template and record format codes, with NA as -1 and a gap between 6 and 11.
 */
using System.Security;

public enum TemplateFormat
	{
	NA = -1,
	OneToOneUserRecord = 0,
	OneToOneTemplate = 1,
	ANSITemplate = 2,
	OneTo500Template = 3,
	OneTo200Template = 4,
	OneToOneUniversalTemplate = 5,
	OneToManyUniversalTemplate = 6,
	MinutiaeUserRecord = 11
	}
