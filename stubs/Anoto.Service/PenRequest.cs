// Stand-in for the digital-pen SDK's Anoto.Service interop (a device SDK that no registry serves). The pen's own
// data format can't be had: a request is read from a plain text form of this stand-in's own:
//   PEN <pen id>
//   PAGE <page address>
//   STROKE <start second> <start millisecond> <duration ms>
//   <x> <y> <force>            (one line per sample)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Anoto.Common;

namespace Anoto.Service
{
	[ComImport, Guid("6A1C6F42-2D5B-4E0C-9E5B-0D6B3B7A1C01"), CoClass(typeof(PenRequestClass))]
	public interface PenRequest
	{
		void Initialize(object data);
		string PenId { get; }
		IEnumerable Pages { get; }
		PenResponse PenResponse { get; }
	}

	public class RequestPage
	{
		public string PageAddress = "";
		public PenStrokes PenStrokes = new PenStrokes();
	}

	/// <summary>The answer to the pen: the last call says whether the transfer was kept.</summary>
	public class PenResponse
	{
		/// <summary>The response answered last, as the pen host would see it.</summary>
		public static PenResponse Last;
		public string Result = "";
		public string Message = "";

		public void Commit(string message, string details)
		{
			Result = "Commit";
			Message = message;
			Last = this;
		}

		public void Abort(string message, string details)
		{
			Result = "Abort";
			Message = message;
			Last = this;
		}
	}

	public class PenRequestClass : PenRequest
	{
		private string _PenId = "";
		private readonly List<RequestPage> _Pages = new List<RequestPage>();
		private readonly PenResponse _Response = new PenResponse();

		public string PenId { get { return _PenId; } }
		public IEnumerable Pages { get { return _Pages; } }
		public PenResponse PenResponse { get { return _Response; } }

		/// <summary>Reads a request in this stand-in's text form (a string, or its bytes).</summary>
		public void Initialize(object data)
		{
			string text = data as string;
			if (data is byte[])
				text = System.Text.Encoding.UTF8.GetString((byte[])data);
			if (text == null)
				throw new ArgumentException("Unsupported pen data");
			RequestPage page = null;
			PenStroke stroke = null;
			List<double> xs = new List<double>(), ys = new List<double>();
			List<byte> forces = new List<byte>();
			Action endStroke = delegate
			{
				if (stroke == null) return;
				stroke.X = xs.ToArray(); stroke.Y = ys.ToArray(); stroke.Force = forces.ToArray();
				xs.Clear(); ys.Clear(); forces.Clear();
				stroke = null;
			};
			foreach (string raw in new StringReader(text).ReadToEnd().Split('\n'))
			{
				string[] p = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (p.Length == 0) continue;
				switch (p[0].ToUpperInvariant())
				{
					case "PEN":
						_PenId = p.Length > 1 ? p[1] : "";
						break;
					case "PAGE":
						endStroke();
						page = new RequestPage { PageAddress = p.Length > 1 ? p[1] : "" };
						_Pages.Add(page);
						break;
					case "STROKE":
						endStroke();
						if (page == null) throw new FormatException("STROKE before PAGE");
						stroke = new PenStroke { StartSecond = Int(p[1]), StartMillisecond = Int(p[2]), Duration = Int(p[3]) };
						page.PenStrokes.Add(stroke);
						break;
					default:
						if (stroke == null) throw new FormatException("Sample outside a stroke: " + raw);
						xs.Add(double.Parse(p[0], CultureInfo.InvariantCulture));
						ys.Add(double.Parse(p[1], CultureInfo.InvariantCulture));
						forces.Add(p.Length > 2 ? byte.Parse(p[2], CultureInfo.InvariantCulture) : (byte)0);
						break;
				}
			}
			endStroke();
		}

		private static int Int(string s)
		{
			return int.Parse(s, CultureInfo.InvariantCulture);
		}
	}
}
