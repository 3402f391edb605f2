/*
 * Input categories from None to Custom with no explicit values, so they number 0 to 19 in
 * declaration order and inserting a member shifts every later number.
 */
using System;

namespace TalroVel.MiForms
{
	public enum Lexicon
	{
	   None,
	   City,
	   Country,
	   Date,
	   Email,
	   FirstName,
	   Free,
	   LastName,
	   Math,
	   Nationality,
	   Number,
	   PhoneNumber,
	   Price,
	   Text,
	   Time,
	   URL,
	   Zipcode,
       USStateAbbreviation,
       USState,
       Custom
	}

}
