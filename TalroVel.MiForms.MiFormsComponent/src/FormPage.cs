using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace TalroVel.MiForms
{
	/// <summary>
	/// Summary description for Page.
	/// </summary>
	[Serializable()]
	public class FormPage : FormObject
	{
		/// <summary>
		/// Page fields start empty and are filled either by the internal setters or by
		/// AddAttribute/AddObject while the page is read back from XML.
		/// </summary>
		private String m_strName = "";
		private Size m_xSize =new Size(0,0);
		private uint m_nNumber;
		private bool m_bLocked;
		private bool _bHidden;
		private string m_strAnotoPattern = "";

		private System.Collections.ArrayList m_xFormControls = new System.Collections.ArrayList();
		private System.Collections.ArrayList m_xInkData= new System.Collections.ArrayList();
		private InkData m_xCurrentInkData = null;
		private List<BackgroundVectorImage> _BackgroundVectors = new List<BackgroundVectorImage>();
		private System.Collections.ArrayList m_xBackgroundImages = new System.Collections.ArrayList();
        private EPSImage _EPSImage = null;
		/// <summary>
		/// Raised by AddInk after each stroke is stored, with null event arguments.
		/// </summary>
		internal virtual event System.EventHandler InkAdded;
		/// <summary>
		/// Raised when the hidden state of the page changes.
		/// </summary>
		public event System.EventHandler VisibilityChanged;
		private RenderedPage m_xRenderedPage = null;

		internal FormPage()
		{
		}

		/// <summary>
		/// Releases child objects and drops the references. The collections are set to null
		/// afterwards, so the page must not be used again once closed.
		/// </summary>
		internal override void Close()
		{
			// FormObject reference
			m_xParent = null;
			// Refrence to the parent form
			m_xParentForm = null;
			// Background Images
			foreach(BackgroundImage xBI in m_xBackgroundImages)
			{
				// Each background image is closed before the list is cleared, so its own
				// references are released as well.
				xBI.Close();
			}
			m_xBackgroundImages.Clear();
			m_xBackgroundImages = null;

			// Background images
			foreach(BackgroundVectorImage xBVI in this.BackgroundVectorImages)
			{
				// BackgroundVectorImages wraps _BackgroundVectors read-only, so it must be
				// enumerated before the list is cleared and set to null below.
				xBVI.Close();
			}
			this._BackgroundVectors.Clear();
			this._BackgroundVectors = null;
			
			// Form Controls
			foreach(FormControl xFC in m_xFormControls)
			{
				// Form controls are closed one by one. Ink data is not closed here, only the
				// current-ink reference is dropped.
				xFC.Close();
			}
			m_xFormControls.Clear();
			m_xFormControls = null;
			
			// Current Inking datad
			m_xCurrentInkData = null;
			
			// Rendered Page
			m_xRenderedPage = null;

            if (_EPSImage != null)
            {
                _EPSImage.Close();
                _EPSImage = null;
            }
		}


		/// <summary>
		/// Gets or sets the number of the page. Typically the if the FormPage object is part of FormData the sequence number will start with 0.
		/// </summary>
		public uint Number
		{
			get
			{
				return m_nNumber;	  
			}
			internal set
			{
				m_nNumber= value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the page.
		/// </summary>
		public String Name
		{
			get
			{
				return m_strName;
			}
			internal set
			{
				m_strName = value;
			}
		}

		/// <summary>
		/// Gets the size of the page.
		/// </summary>
		public Size Size
		{
			get
			{
				return m_xSize;
			}			
		}

		/// <summary>
		/// Gets or sets wether the page is locked . Locked pages can't be edited.
		/// </summary>
		public bool Locked
		{
			get
			{
				return m_bLocked;
			}
			set
			{
				 m_bLocked = value;
			}
		}

		/// <summary>
		///	Gets or sets wether the page is locked . Locked pages can't be edited.
		///	</summary>
		///	<remarks>
		/// <b>Deprecated:</b> Use FormPage.Locked instead.
		///	</remarks>
		[ObsoleteAttribute("This property is deprecated, use Locked instead.", false)]
		public bool Lock
		{
			set
			{
                m_bLocked = value;
			}
		}

		/// <summary>
		/// Gets or sets the Anoto pattern of the page.
		/// </summary>
		public string AnotoPattern
		{
			get
			{
				return m_strAnotoPattern;
			}
			set
			{
				 m_strAnotoPattern = value;
			}
		}

		/// <summary>
		/// Gets or sets wether the page is hidden.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return _bHidden;
			}
			set
			{
				_bHidden = value;

				// The event is raised on every assignment, even if the value did not change.
				if (VisibilityChanged != null)
				{
					VisibilityChanged(this, null);
				}
			}
		}

		/// <summary>
		/// Gets a read only list of controls placed on this page.
		/// </summary>
		public ArrayList Controls
		{
			get
			{
				// The wrapper stays live over the internal list, so later AddControl or AddObject
				// calls show through it, but callers cannot add or remove controls.
				return System.Collections.ArrayList.ReadOnly(m_xFormControls);
			}
		}

		internal void AddControl(FormControl fc )
		{
			m_xFormControls.Add(fc);
		}


		/// <summary>
		/// Gets a read only list of the time stamped ink strokes written to the page.
		/// </summary>
		public ArrayList InkData
		{
			get
			{
				return System.Collections.ArrayList.ReadOnly(m_xInkData);
			}
		}

		/// <summary>
		/// Writable view used inside the library. The public InkData property only hands out a
		/// read-only wrapper.
		/// </summary>
		internal ArrayList InkData_RW
		{
			get
			{
				return m_xInkData;
			}
		}


		/// <summary>
		/// Gets the EPS image of the page.
		/// </summary>
		public EPSImage EPSImage
		{
			get
			{
				return _EPSImage;
			}
		}

		internal EPSImage EPSImage_RW
		{
			set
			{
				_EPSImage = value;
			}
		}

		/// <summary>
		/// Gets the rendered page.
		/// </summary>
		internal RenderedPage RenderedPage
		{
			get
			{
				return m_xRenderedPage;
			}
			set
			{
				m_xRenderedPage = value;
			}
		}

		/// <summary>
		/// Gets the collection of vector images (ie PDF and XPS) in the form page.
		/// </summary>
		public ReadOnlyCollection<BackgroundVectorImage> BackgroundVectorImages
		{
			get
			{
				return _BackgroundVectors.AsReadOnly();
			}
		}

		internal List<BackgroundVectorImage> BackgroundVectorImages_RW
		{
			get
			{
				return _BackgroundVectors;
			}
		}

		/// <summary>
		/// Gets a read only list of the images in the page's background collection.
		/// </summary>
		public ArrayList BackgroundImages
		{
			get
			{
				return ArrayList.ReadOnly(m_xBackgroundImages);
			}
		}
		internal ArrayList BackgroundImages_RW
		{
			get
			{
				return m_xBackgroundImages;
			}
		}


		/// <summary>
		/// Name and size are left out of the mergeable version, since MergeFrom takes them from the
		/// incoming page instead.
		/// </summary>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("SEQ_NUM",m_nNumber.ToString());

			if(!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("NAME",m_strName);
				// Size.ToString gives "width,height", which is the format AddAttribute splits on
				// the first comma.
				xXMLWriter.WriteAttributeString("SIZE",m_xSize.ToString());
			}

			xXMLWriter.WriteAttributeString("ANOTO_PATTERN", m_strAnotoPattern);


			return true;

		}




		/// <summary>
		/// Children are written in a fixed order: controls, ink, vector images, then rendered page
		/// and background images, then EPS. After the first failure the rest are skipped, but
		/// writing never throws.
		/// </summary>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
            bool bOk = true;
			
			foreach(FormControl xFC in m_xFormControls)
			{
				if (bOk == true)
					bOk = xFC.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			foreach(InkData xId in m_xInkData)
			{
				if(bOk==true)
					bOk = xId.BuildXML(ref xXMLWriter, bMergeableVersion);
			}


			foreach (BackgroundVectorImage xBVI in this.BackgroundVectorImages_RW) 
			{ 
				if (bOk == true) 
					bOk = xBVI.BuildXML(ref xXMLWriter, bMergeableVersion); 
			}

			// Raster content (rendered page and background images) is written only when the parent
			// form asks for XML images. Vector and EPS images are written either way.
			if(this.ParentForm._bXMLImages)
			{
				// Rendered Page
				if((bOk==true) && (m_xRenderedPage!=null))
				{
					bOk = m_xRenderedPage.BuildXML(ref xXMLWriter, bMergeableVersion);
				}

                // Background Images
                if (bOk == true)
                {
                    foreach (BackgroundImage xBI in m_xBackgroundImages)
                    {
                        if (bOk == true)
                            bOk = xBI.BuildXML(ref xXMLWriter, bMergeableVersion);
                    }
                }
			}


            //EPS image
            if (_EPSImage != null)
            {
                if (bOk == true)
                {
                    bOk = _EPSImage.BuildXML(ref xXMLWriter, bMergeableVersion);
                }
            }

			return bOk;
		}

		/// <summary>
		/// The result of WriteXMLChildren is ignored, so a child failure still closes the element
		/// and returns true.
		/// </summary>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Don't add this FormObject to the XML if the ParentForm's ExportOptions flags it to be excluded
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("PAGE");
			
			bool bRetval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bRetval) 
				WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			xXMLWriter.WriteEndElement();

			return bRetval;

		}

		/// <summary>
		/// The base class gets the first chance at each attribute. False is returned only for names
		/// neither the base nor this page knows.
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute (ref strName, strValue))
			{
				if (strName == "SEQ_NUM")
				{
					// Convert.ToUInt32 throws on text that is not a non-negative number.
					m_nNumber = System.Convert.ToUInt32(strValue);
				}
				else if (strName == "NAME")
				{
					m_strName = strValue;
				}
				else if (strName == "SIZE")
				{
					// A SIZE value without a comma leaves the size unchanged. For "210,297" the
					// width becomes 210 and the height 297.
					int nDelimiter = strValue.IndexOf(",",StringComparison.OrdinalIgnoreCase);
					if (nDelimiter > -1) 
					{
						m_xSize.Width= Culture.ConvertToDouble(strValue.Substring(0, nDelimiter));
						m_xSize.Height = Culture.ConvertToDouble(strValue.Substring(nDelimiter+1,strValue.Length-nDelimiter-1));
					}
				}
				else if (strName == "ANOTO_PATTERN")
				{
					m_strAnotoPattern = strValue;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		#region AddChild() function for all controls

		/// <summary>
		/// Maps an XML element name, ignoring case, to a new empty object. Names not listed here
		/// are passed to the base class.
		/// </summary>
		internal override FormObject CreateChild(string strObjectType)
		{
			if(String.Compare(strObjectType,"CHECKBOX_GROUP",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new CheckboxGroup();
			}
			else if(String.Compare(strObjectType,"CTEXT_GROUP",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new CTextField();
			}
			else if(String.Compare(strObjectType,"HOTSPOT",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new Hotspot();
			}
			else if(String.Compare(strObjectType,"STATIC",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new DynamicLabel();
			}
			else if(String.Compare(strObjectType,"FREEFORM",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new Freeform();
			}
			else if(String.Compare(strObjectType,"HIDDEN",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new Hidden();
			}	
			else if(String.Compare(strObjectType,"IMAGE_ANNOTATION",StringComparison.OrdinalIgnoreCase)==0)
			{
				return NewImageAnnotation();
			}
			else if (String.Compare(strObjectType, "FILE_ATTACHMENT", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new FileAttachment();
			}
			else if(String.Compare(strObjectType,"INKEDIT",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new InkEdit();
			}
			else if(String.Compare(strObjectType,"PICKLIST",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new Picklist();
			}
			else if(String.Compare(strObjectType,"REGION",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new Region();
			}
			else if(String.Compare(strObjectType,"INK_DATA_XML",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new InkData();
			}
			else if(String.Compare(strObjectType,"RENDERED_PAGE",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new RenderedPage();
			}
			else if(String.Compare(strObjectType,"BACKGROUND_IMAGE",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new BackgroundImage();
			}
			else if(String.Compare(strObjectType,"BACKGROUND_VECTOR_IMAGE",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new BackgroundVectorImage();
			}
			else if(String.Compare(strObjectType,"EPS_IMAGE",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new EPSImage();
			}
			else if(String.Compare(strObjectType,"AUDIO_ANNOTATION",StringComparison.OrdinalIgnoreCase)==0)
			{
				return NewAudioAnnotation();
			}
			else if(String.Compare(strObjectType,"BARCODE",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new Barcode();
			}
			else if(String.Compare(strObjectType,"BUBBLE_GROUP",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new BubbleGroup();
			}
            else if (String.Compare(strObjectType, "GPS", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new GPS();
            }
            else if (String.Compare(strObjectType, "GRID", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new Grid();
            }
			else if(String.Compare(strObjectType,"WEBRESOURCE",StringComparison.OrdinalIgnoreCase)==0)
			{
				return new WebResource();
            } else if (String.Compare(strObjectType, "MAPFIELD", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new MapField();
            }

			return base.CreateChild (strObjectType);
		}

		// Controls with WPF fields are created in methods of their own: Mono, which has no WPF,
		// then fails only on a page that holds one, not on every page. The JSON reader creates
		// them through these too.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static FormControl NewImageAnnotation() { return new ImageAnnotation(); }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static FormControl NewAudioAnnotation() { return new AudioAnnotation(); }
		#endregion


		internal override bool AddObject(FormObject xObj)
		{
			// Exact type checks, so subclasses of these types drop through to the FormControl
			// branch or are rejected.
			if(xObj.GetType() == typeof(InkData))
			{
				m_xInkData.Add((InkData)xObj);
            }
			else if(xObj.GetType() == typeof(RenderedPage))
			{
				// Store it in a member variable
				m_xRenderedPage=(RenderedPage)xObj;
			} else if (xObj.GetType() == typeof(BackgroundImage))
			{
				m_xBackgroundImages.Add((BackgroundImage)xObj);
            } else if (xObj.GetType() == typeof(BackgroundVectorImage))
			{
				this.BackgroundVectorImages_RW.Add((BackgroundVectorImage) xObj);

			} else if (xObj.GetType() == typeof(EPSImage))
			{
                // Only one EPS image and one rendered page are kept. A later element replaces the
                // earlier one.
                _EPSImage = (EPSImage)xObj;

			} else if (xObj.GetType().IsSubclassOf(typeof(FormControl)))		
			{
				FormControl xControl = (FormControl)xObj;
				m_xFormControls.Add(xControl);
				//check if its a barcode and if the firstBarcode Object already is set
				if (xObj.GetType() == typeof(Barcode) && ParentForm.FirstBarcode == null)
				{
					// The first barcode read on the form becomes FirstBarcode. Later barcodes do
					// not replace it.
					ParentForm.FirstBarcode = (Barcode)xObj;
				}
				// Check wether the control has a tabstop
				if (xControl.TabStop)
				{
					// Check if its the first one
					if (ParentForm.m_xLastTabStop == null) 
						ParentForm.m_xFirstTabStop = xControl;
					else
					{
						// If the last tabstop is a checkbox group then link it with
						// the first checkbox
						
						if (xObj.GetType() == typeof(CheckboxGroup))
						{
							// Tab order is linked in load order across all pages of the form. A
							// checkbox group is linked through its first box, and if it has no
							// boxes the link is left unset.
							ArrayList aBoxes = ((CheckboxGroup)xObj).Boxes;
							if (aBoxes.Count > 0) 
							{
								ParentForm.m_xLastTabStop.NextTabStop = (FormControl)aBoxes[0];
							}
						}
						else
						{
							ParentForm.m_xLastTabStop.NextTabStop = xControl;
						}

						// If the previous control was a checkbox group the refer to the first
						// checkbox
						if(ParentForm.m_xLastTabStop.GetType() == typeof(CheckboxGroup))
						{
							ArrayList aBoxes = ((CheckboxGroup)ParentForm.m_xLastTabStop).Boxes;
							if (aBoxes.Count > 0)
							{
								xControl.PrevTabStop = (FormControl)aBoxes[0];
							}
						}
						else
						{
							xControl.PrevTabStop = ParentForm.m_xLastTabStop;
						}

					}
					// Set after linking so the next tab-stop control links back to this one.
					ParentForm.m_xLastTabStop = xControl;
				}


			}
			else
			{
				// Unknown object types are rejected so the caller can handle them.
				return false;
			}

			return true;
		}

		#region AddInk()
		/// <summary>
		/// Adds a stroke to the page
		/// </summary>
		/// <param name="xStroke">Stroke to be added</param>
		public void AddInk(Stroke xStroke)
		{
			// If this is the first time we add a stroke to this page
			// create a current ink data object
			if (m_xCurrentInkData == null)
			{
				// Create a new ink data object with the name of the current user
				m_xCurrentInkData = new InkData(ParentForm.CurrentCredentials.Username);
				// Add the ink data object to the ink data collection
				m_xInkData.Add(m_xCurrentInkData);
			}
	
			// Create a copy of the incoming stroke
			Stroke xCopy = Stroke.Clone(xStroke);
				
			// Add the ink
			m_xCurrentInkData.AddStroke(ref xCopy);

			// Raise the InkAdded Event if someone listens for it
			if (InkAdded != null) InkAdded(this, null);
		}
		#endregion

		#region AllInk()
		/// <summary>
		/// Read out all inks
		/// </summary>
		public ArrayList AllInk()
		{
            // Returns a flat list of every stroke from every InkData, in list order, including
            // strokes marked as deleted.
            ArrayList xInks = new ArrayList();
			InkData xInkData;
			foreach (object strokedata in this.InkData)
			{
				xInkData = (InkData)strokedata;
                foreach (Stroke ss in xInkData.Strokes)
				{
                    xInks.Add(ss );
				}
			}
			return xInks;
		}
		#endregion

		#region DeleteMethods
		/// <summary>
		/// Deletes a stroke
		/// </summary>
		/// <param name="xStroke">Stroke to be deleted</param>
		public void DeleteStroke(Stroke xStroke)
		{
			// Mark the stroke as deleted
			xStroke.Deleted = true;
			
			xStroke.DeletedDate = System.DateTime.Now;
			xStroke.DeletingUser = ParentForm.CurrentCredentials.Username;
		}
		#endregion

		#region LockPage
		/// <summary>
		/// Locks/unlocks the entire page including its controls
		/// </summary>
		/// <param name="bLock">bool value whether to lock/unlock</param>
		public void LockPage(bool bLock)
		{
			// Each control is locked through the read-only wrapper. The page's own flag is set
			// last.
			foreach(FormControl xFC in Controls)
			{
				xFC.Locked =bLock ;
			}
			this.Locked =bLock ;
		}
		#endregion

		#region MergeFrom
		/// <summary>
		/// Anything other than a FormPage is ignored. The ink of both pages is combined and sorted
		/// by the parent form, not appended.
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			FormPage xPage = (xObj as FormPage);
			if(xPage!=null)
			{
				// Take over name and size
				m_strName = xPage.Name;
				m_xSize = xPage.Size;

				// Merge the ink data
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xPage.InkData);
			}
		}
		#endregion
	}
}
