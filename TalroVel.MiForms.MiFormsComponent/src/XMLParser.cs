using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Drawing;
using System.Xml;

namespace TalroVel.MiForms
{
	#region XMLParser
	internal class XMLParser
	{
		#region Constructor
		internal XMLParser()
		{

		}
		#endregion

		#region YesNoToBool()   
		/// <summary>
		/// Comparison ignores case, so "yes" and "Yes" are true; null, empty or any other text
		/// gives false.
		/// </summary>
		internal static bool YesNoToBool(string str)
		{
			bool val=false;

			if (String.Compare(str, "YES", StringComparison.OrdinalIgnoreCase) == 0)
				val = true;

			return val;
		}
		#endregion


		internal static System.Drawing.Color ARGBStringToColor(string argb)
		{
			string[] args = argb.Split(',');
			// Expects "R,G,B,A" as written by ColorToRGBA: "10,20,30,128" gives A=128, R=10, G=20,
			// B=30. Fewer than four parts, non-numeric parts or values outside 0-255 throw.
			return System.Drawing.Color.FromArgb(Convert.ToInt32(args[3]), Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), Convert.ToInt32(args[2]));
		}

		#region Parse() methods

		// given an XML string and an empty form, this function
		// reads the XML and calls the constructors for widgets
		// to populate the form; returns true if no errors in
		// reading the XML stream
		internal bool Parse(Form xForm, string strXML)
		{

			// create a stream and XML text reader
			MemoryStream  fileStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strXML), false);

			XmlTextReader xmlReader;
			try
			{
				xmlReader = new XmlTextReader(fileStream);
			}
			catch (Exception e)
			{
				Globals.LogException(e);
				return false;
			}

			// call the Parse() function that accepts an XmlTextReader
			bool  bRetVal = Parse(xForm, xmlReader);

			// close the stream and reader and return
			xmlReader.Close();
			fileStream.Close();
			
			return bRetVal;
		}


		// given an empty form and a TextReader object that points
		// to a serialized XML form, calls the constructors for
		// widgets to populate the form; returns true if no errors
		// in reading the XML stream
		internal static bool Parse(Form xForm, TextReader xTextReader)
		{		
			// create the XML text reader
			XmlTextReader xmlReader;
			try
			{
				// A reader that cannot be constructed yields false instead of an exception.
				xmlReader = new XmlTextReader(xTextReader);
			}
			catch (Exception e)
			{
				Globals.LogException(e);
				return false;
			}

			// call the workhorse function to parse
			bool retVal = Parse(xForm, xmlReader);
			
			// close the reader and return
			xmlReader.Close();
			return retVal;
		}

		// parses the XML from a given XmlTextReader into a sent
		// form; called from the above statics after the appropriate
		// XmlTextReader has been constructed
		internal static bool Parse(Form inForm,
			XmlTextReader xReader)
		{
			// use a stack to keep track of where we are in the XML tree
			Stack parents = new Stack();

			// callers of this function always pass an empty form
			parents.Push(inForm);

			// records, for each open non-empty element, whether it was pushed as a widget
			Stack widgetOpen = new Stack();
			
			try
			{
				// do not resolve external entities
				xReader.XmlResolver = null;

				// cur will hold a pointer to the current Widget being parsed
				FormObject	cur;
				
				// cur starts as the form so the attributes of the root MI-FORM element are applied
				// to the form itself.
				cur = inForm;

				// Only the first MI-FORM start tag is treated as the form; after that every
				// element, even another MI-FORM, goes to CreateChild.
				bool	bInForm = false;

				// loop through all nodes in the XML tree
				string attrName;
				while (xReader.Read())
				{
					// check if the node type is an Element; an XML element
					// could be for a widget like <CHECKBOX>, for a widget
					// property like <COLOR>, or for compound widget data 
					// like <LETTERBOX_GROUP>; 
					if (xReader.NodeType == XmlNodeType.Element)
					{
						if (bInForm || (String.Compare(xReader.Name, "MI-FORM", StringComparison.OrdinalIgnoreCase) != 0))
						{
							bool bIsNotComposite = true;

							// call CreateChild to see if the node name is the name
							// of a widget; if so we get a Widget pointer returned;
							// if not, we get null
							FormObject	parWid = (FormObject)parents.Peek();

							// A null result means the element is not a widget: it is neither
							// pushed nor added, and its attributes are ignored.
							cur = parWid.CreateChild(xReader.Name);
							if (!xReader.IsEmptyElement && xReader.Name != "MI-FORM")
								widgetOpen.Push(cur != null);

							if (cur != null)
							{
								// the node is a widget, so we should create an
								// instance of that widget, populate its property
								// values from the attributes on the XML element,
								// parent it appropriately and push it onto the
								// parents stack to prepare for the next inner
								// XML element

								// special-case the widgets that are "composite" in XML: these
								// include page lists, pages, letterbox groups, lines, table layouts,
								// and anything else that contains "inner widgets" that must be
								// handled as sub-elements within the XML definition of the composite
								// widget

								// example: letterbox group contains letterbox widgets
								//   <LETTERBOX_GROUP>
								//       <LETTERBOX xPosition="10">
								//		    </LETTERBOX>
								//       <LETTERBOX xPosition="200">
								//       </LETTERBOX>
								//   </LETTERBOX_GROUP>
								if (!xReader.IsEmptyElement)
								{
									// since the element was not empty, it will have
									// inner elements, so the Widget we parsed at this
									// level in the XML tree must be composite
									bIsNotComposite = false;
								}

								// it is now safe to process the attributes from
								// this element, since we know whether there are
								// any inner elements or not
								int	i;
								// IsEmptyElement was read first because after MoveToAttribute the
								// reader sits on an attribute node, where it reports false.
								// <X></X> is not empty and so counts as composite.
								for (i=0; i<xReader.AttributeCount; i++)
								{
									xReader.MoveToAttribute(i);
									attrName = xReader.Name;
			
									// add the attribute to the widget
									cur.AddAttribute(ref attrName, xReader.Value);
								}

								// once the property values are populated on the
								// widget, it is safe to pop the parent and set
								// the this widget's parent
								FormObject		par = (FormObject)parents.Pop();
								// Parent and ParentForm are set before FinishObject and AddObject
								// run, so both can rely on them.
								cur.Parent = par;
								cur.ParentForm = inForm;

								// put the parent back on the parents stack
								parents.Push(par);
								
								// A composite widget is added to its parent only at its end tag; a
								// leaf widget is finished and added here at once.
								if (!bIsNotComposite)
								{	
									// put this widget on the parents stack to prepare
									// for the next inner XML element
									parents.Push(cur);
								}
								else
								{
									// call finish to give parent widgets that need to
									// receive children in arrays a chance to receive
									// this child from their array; the returned object
									// in all cases is the "finished" form of the object
									cur = cur.FinishObject();

									// add the widget to its parent
									par.AddObject(cur);
								}
							}
						}
						else
						{
							// add the attributes from the outer form element
							int	i;
							for (i=0; i<xReader.AttributeCount; i++)
							{
								xReader.MoveToAttribute(i);
								attrName = xReader.Name;
		
								// add the attribute to the widget
								cur.AddAttribute(ref attrName, xReader.Value);
							}

							bInForm = true;
						}
					}
					// if the node is an end element, it means we're finished with the body
					// of a composite widget and must complete the processing of that widget
					// by calling its finish method and then adding it to the appropriate
					// parent again
					else if (xReader.NodeType == XmlNodeType.EndElement)
					{
						// The closing MI-FORM pops nothing, so the form stays as the bottom entry
						// of the stack.
						if (xReader.Name != "MI-FORM" && (bool)widgetOpen.Pop())
						{
							// an end element must have a Widget on the parents stack that already
							// contains the attributes read from the open tag of that element and
							// has been set up to receive the data that exists between the open tag
							// and close tag of the element

							// pop the widget on the stack off the stack, along with its parent
							// widget (end elements should always exist within other elements)
							FormObject	curWid = (FormObject)parents.Pop();
							// Pops the widget and its parent, then pushes the parent back, so the
							// stack must hold each open composite directly above its parent.
							FormObject	parWid = (FormObject)parents.Pop();

							// widgets that receive child widgets in arrays (for example,
							// the PAGE in a PAGE_ARRAY) must be told that they are finished;
							// call the finish() function on curWid to do this; finish() will
							// return the finished form of the widget, since a parent may choose
							// to clone the child widget instead of retaining it directly
							curWid = curWid.FinishObject();

							// add the finished widget to the parent widget
							parWid.AddObject(curWid);

							// push the parent widget back on the stack
							// and go back to top of the loop to find the
							// next element
							parents.Push(parWid);
						}
					}
					// only Text nodes carry widget contents; other node types are skipped
					else if (xReader.NodeType == XmlNodeType.Text) 
					{
						// add the data to the contents on the widget and
						// go back to the top of the loop to find the next element

						// pop the current widget off the stack so we can add the
						// data to it and push it back on
						FormObject	pObj = (FormObject)parents.Pop();
						// Text goes to whatever is on top of the stack, which is the form itself
						// for text directly inside MI-FORM. Indentation arrives as Whitespace
						// nodes and CDATA as CDATA nodes, so neither reaches this branch.
						pObj.ContentsRW = xReader.Value;

						// push the current widget back on top of the stack
						parents.Push(pObj);
					}
				}
			}
			catch (Exception exc)
			{
				// Any failure returns false, including malformed XML, a rejected attribute value
				// or an empty stack. Widgets added before the failure remain on the form.
				Globals.LogException(exc);
				return false;
			}

			// if we get here, the parse was successful, so return true
			return true;
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// XmlTextWriterMF - just an override to prevent writing of NULL attributes.
	/// </summary>
	internal class XmlTextWriterMF : XmlTextWriter
	{
		// --- Constructors
	
		internal XmlTextWriterMF(StringWriter  xWriter) : base(xWriter) {}

		internal XmlTextWriterMF(Stream w, System.Text.Encoding encoding) : base(w, encoding) {}

		/// <summary>
		/// Quietly ignores attempts to write empty attributes.
		/// </summary>
		/// <param name="strName">Attribute Name</param>
		/// <param name="strVal">Attribute Value</param>
		public new void WriteAttributeString (string strName, string strVal)
		{
			// Null and empty values are never written, so on reading such a property is simply not
			// set. This method hides the base method rather than overriding it, so calls made
			// through an XmlWriter or XmlTextWriter reference, and the other overloads, are not
			// filtered.
			if(strVal != null && strVal != "")
				base.WriteAttributeString(strName, strVal);
		}
	}
}
