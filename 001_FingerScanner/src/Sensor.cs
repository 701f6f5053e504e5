/*
 * Numeric sensor codes, grouped by vendor and sensor variant.
 */
using System.Security;

public enum Sensor
	{
	Varidicom = 1,
	Infineon = 2,
	Polariod = 3,
	Authentec = 4,
	/// <summary>
	/// Values jump from 4 to 102 and are not contiguous, so casting any other number gives an
	/// unnamed value rather than an error.
	/// </summary>
	UPEK_TCS1_BUR = 102,
	UPEK_TCS1_TEM = 136,
	UPEK_TCS1_VUR = 137,
	UPEK_TCS1_EIM_VUR_Legacy = 143,
	UPEK_TCS1_EIM_VUR = 144,
	UPEK_TCS1_EIM_TEM = 145,
	Secugen_VUR = 149,
	Secugen_BUR = 150,
	Secugen_TEM = 151,
	SECUGEN_OOP3M_VUR = 152,
	SECUGEN_OOP3M_TEM = 153,
	UPEK_TCS2_VUR = 154,
	UPEK_TCS2_TEM = 155,
	SECUGEN_OOP3M_VUR_Legacy = 156,
	LUMIDIGM_VUR = 170,
	LUMIDIGM_BUR = 171,
	LUMIDIGM_TEM = 172
	}
