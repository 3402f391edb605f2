/*
 * Checks three server-side conversions. A ServerResponse survives ToJSON and FromJSON with its
 * concrete error type, which the JSON records under a "__type" key, and with its data fields.
 * FormInterface's mail call answers with an ExpectedError until a MailRegistered handler is
 * attached, after which the handler's response is returned as is. The ISO 8601 helpers write UTC
 * with a +00:00 offset and read unparsable or null text as DateTime.MinValue.
 */
using System;
using TalroVel.CalreTo.Server;
using TalroVel.CalreTo.Server.Error;
using TalroVel.CalreTo.Server.ServerInterface.FormAPI;
using Xunit;

namespace TalroVel.Tests.CalreTo
{
	public class ServerTypesTests
	{
		[Fact]
		public void ResponseJsonKeepsTypedErrorAndData()
		{
			ServerResponse response = new ServerResponse("http://127.0.0.1/drs/");
			response.StringData = "form-1";
			response.IntegerData = 42;
			response.BoolData = true;
			response.Error = new ExpectedError { Details = "already registered" };

			string json = ServerResponse.ToJSON(response);
			Assert.Contains("__type", json);

			ServerResponse back = ServerResponse.FromJSON(json);
			ExpectedError error = Assert.IsType<ExpectedError>(back.Error);
			Assert.Equal("already registered", error.Details);
			Assert.Equal("form-1", back.StringData);
			Assert.Equal(42, back.IntegerData);
			Assert.True(back.BoolData);
			// DateTime equality compares ticks, so the JSON round trip must keep the
			// construction-time date down to the tick.
			Assert.Equal(response.ResponseDate, back.ResponseDate);
			Assert.Equal("http://127.0.0.1/drs/", back.ServerInformation.DataReplicationEndpoint);
		}

		[Fact]
		public void MailCallsWithoutHandlerAnswerNotConfigured()
		{
			FormInterface server = new FormInterface("/tmp");
			ServerResponse response = server.RegisterMail(new MailNotification());

			Assert.False(response.Success);
			ExpectedError error = Assert.IsType<ExpectedError>(response.Error);
			Assert.Equal("Server is not configured to handle mail", error.Details);

			ServerResponse handled = new ServerResponse { Success = true, IntegerData = 7 };
			// Assert.Same below can pass only if the true passed to RegisterMail arrives as
			// ForceUnique, because otherwise this handler returns null.
			server.MailRegistered += (sender, e) => e.ForceUnique ? handled : null;
			Assert.Same(handled, server.RegisterMail(new MailNotification(), true));
		}

		[Fact]
		public void Iso8601WritesUtcAndReadsBack()
		{
			DateTime utc = new DateTime(2020, 3, 1, 14, 5, 9, DateTimeKind.Utc);
			string text = FormInterface.ToISO8601(utc);

			Assert.Equal("2020-03-01T14:05:09+00:00", text);
			// The parsed value is converted to UTC before comparing, so the check holds whatever
			// Kind FromISO8601 returns.
			Assert.Equal(utc, FormInterface.FromISO8601(text).ToUniversalTime());
			// A local time is converted before writing, so it produces the same +00:00 text as the
			// UTC value.
			Assert.Equal(text, FormInterface.ToISO8601(utc.ToLocalTime()));
			Assert.Equal(DateTime.MinValue, FormInterface.FromISO8601("not a date"));
			Assert.Equal(DateTime.MinValue, FormInterface.FromISO8601(null));
		}
	}
}
