using System;
using System.Threading;
using System.Windows.Forms;
using TalroVel.MiForms.Scripting;

namespace TalroVel.MiForms
{
  public partial class MiFormsComponent : UserControl
  {
    protected void RefreshVisualFromForm()
    {
      if (!NoDisplayMode)
      {
        formCanvas.Redraw();
      }
    }

    /// <summary>
    /// Nothing is shown until loading has finished and a form is active, and nothing is ever shown
    /// in no-display mode.
    /// </summary>
    protected void DisplayPage()
    {
      if (_bNoDisplayMode)
      {
        return;
      }
      if (!_bOnLoadComplete)
      {
        return;
      }
      if (ActiveForm == null)
      {
        return;
      }
      // CurrentPage is 1-based, while the Pages collection is indexed from zero.
      formCanvas.FormPage = (FormPage)(ActiveForm.Form.Pages[(ActiveForm.CurrentPage - 1)]);
    }

    private static FormControl GetFocusControl(FormControl xctl)
    {
      // A character box is focused through its parent field, so focus checks compare against the
      // field and not the box.
      if (xctl.GetType() == typeof(CTextBox))
      {
        return (FormControl)xctl.Parent;
      }
      else
      {
        return xctl;
      }
    }

    public void SetFocus(FormControl xctl, bool bAutoScroll)
    {
      if (ActiveForm == null)
      {
        return;
      }
      FormControl xctlOld = ActiveForm.FocusControl;
      // A control under a hidden region never takes focus; a null argument skips this check and
      // clears focus.
      if (xctl != null && xctl.IsUnderVisibleRegion())
        return;     //Don't change focus if the control is hidden
      if (xctlOld == xctl)
      {
        return;  //don't change focus if its already set
      }
      // Focus is stored before any event fires, so handlers for AfterLostFocus already see the new
      // control as focused.
      ActiveForm.FocusControl = xctl;
      if (xctlOld != null)
      {
        AfterLostFocusEventArgs tmpEvtArgs;
        // Fire AfterLostFocus event
        tmpEvtArgs = new AfterLostFocusEventArgs(xctlOld, xctl);
        ActiveForm.EvtDispatcher.FireEvent((int)ControlScriptEvent.AfterLostFocus, ScriptEventClass.Control, xctlOld.Name, tmpEvtArgs);
        tmpEvtArgs.ControlFrom = null;
        tmpEvtArgs.ControlTo = null;
        tmpEvtArgs = null;

        // Fire AfterLostFocus event of the parent checkbox group
        if (xctlOld is Checkbox)
        {
          CheckboxGroup ccbg = (CheckboxGroup)xctlOld.Parent;
          tmpEvtArgs = new AfterLostFocusEventArgs(ccbg, xctl);
          ActiveForm.EvtDispatcher.FireEvent((int)ControlScriptEvent.AfterLostFocus, ScriptEventClass.Control, ccbg.Name, tmpEvtArgs);
          tmpEvtArgs.ControlFrom = null;
          tmpEvtArgs.ControlTo = null;
          tmpEvtArgs = null;
        }
      }

      //Update Verification stuff
      UpdateVerificationView(xctl, false);

      if (!_bNoDisplayMode)
        formCanvas.SetFocus(xctl, bAutoScroll);
      if (_bShowValidationWindow && ucValidation.ShowAllFieldTree)
      {
        ucValidation.UpdateAllFieldsSelection(xctl);
      }
      // Fire AfterGotfocus
      if (xctl != null)
      {
        AfterGotFocusEventArgs tmpEvtArgs;
        tmpEvtArgs = new AfterGotFocusEventArgs(xctlOld, xctl);
        ActiveForm.EvtDispatcher.FireEvent((int)ControlScriptEvent.AfterGotFocus, ScriptEventClass.Control, xctl.Name, tmpEvtArgs);
        tmpEvtArgs.ControlFrom = null;
        tmpEvtArgs.ControlTo = null;
        tmpEvtArgs = null;

        if (xctl is Checkbox)
        {
          CheckboxGroup ccbg = (CheckboxGroup)xctl.Parent;
          tmpEvtArgs = new AfterGotFocusEventArgs(xctlOld, ccbg);
          ActiveForm.EvtDispatcher.FireEvent((int)ControlScriptEvent.AfterGotFocus, ScriptEventClass.Control, ccbg.Name, tmpEvtArgs);
          tmpEvtArgs.ControlFrom = null;
          tmpEvtArgs.ControlTo = null;
          tmpEvtArgs = null;
        }

        FocusChangedEventArgs tmpFocusChngEvtArgs = new FocusChangedEventArgs(xctlOld, xctl);
        ActiveForm.EvtDispatcher.FireEvent((int)ScriptEvent.FocusChanged, ScriptEventClass.Form, "", tmpFocusChngEvtArgs);
        tmpFocusChngEvtArgs.ControlFrom = null;
        tmpFocusChngEvtArgs.ControlTo = null;
        tmpFocusChngEvtArgs = null;
      }
    }

    public void SetFocus(FormControl xctl)
    {
      SetFocus(xctl, true);
    }

    protected void HandleStroke(PendingStroke xPendingStroke)
    {
      Stroke xStroke = xPendingStroke.Stroke;
      if (xPendingStroke.Type == PendingStroke.PendingStrokeType.Ink)
      {
        //check for a form control
        FormControl xctlHit = null;
        // Highlighter strokes are never attached to a control; they fall through to the page.
        if (!CurrentPen.HighlighterMode) //don't allow interaction with form objects if we are striking with highlighter
        {
          xctlHit = ActiveForm.Form.HitTestStroke(ActiveForm.CurrentPage - 1, xStroke, false, false);
        }

        //check for a region
        foreach (FormControl xctlSub in ((FormPage)ActiveForm.Form.Pages[(ActiveForm.CurrentPage - 1)]).Controls)
        {
          if (xctlSub is Region xRegion && xRegion.Visible && xRegion.StrokeInRegion(xStroke))
          {
            DeleteTabletStroke(xStroke.TabletStroke);
            if (!NoDisplayMode)
              return;
          }
        }

        //attach stroke to control
        if (xctlHit != null) 
        {
          FormControl xctlFocusTarget = GetFocusControl(xctlHit);
          // A stroke on the control that already has focus causes no focus change and fires no
          // focus events; controls that are not tab stops never take focus from ink.
          if (!object.ReferenceEquals(xctlFocusTarget, ActiveForm.FocusControl))
          {
            // We'll only update focus to a control we weren't already on
            //  if it's not a tab stop we are using it for info only and we won't focus
            if (xctlFocusTarget.TabStop)
              SetFocus(xctlFocusTarget, false);
          }

          // The ink on a locked control is discarded, and that control is not redrawn.
          if (xctlHit.Locked)
          {
            DeleteTabletStroke(xStroke.TabletStroke);
            return;
          }
          try
          {
            // The tablet stroke is deleted only after AddInk succeeds; if AddInk throws, the error
            // is logged and the tablet stroke stays.
            xctlHit.AddInk(xStroke);
            DeleteTabletStroke(xStroke.TabletStroke);
          }
          catch (Exception ex)
          {
            Globals.LogException(ex);
          }

          //recognize text block
          if (xctlHit.GetType() == typeof(CTextBox))
          {
            if (_RecognizerMS != null)
            {
              // A new stroke in a different character field first flushes the pending box and
              // group recognition for the previous field and stops its timer, so that field's ink
              // is recognised before tracking moves to the new one.
              if (m_xRecoGroup != null && !object.Equals(m_xRecoGroup, xctlHit.Parent))
              {
                //process timer events in order to prevent it from stepping on itself
                m_xCTextFieldRecoTimer.Change(Timeout.Infinite, Timeout.Infinite);
                if (m_xRecoBox != null)
                  RecognizeCTextBox(m_xRecoBox);
                m_xRecoBox = null;
                RecognizeCTextField(false);
                m_xRecoGroup = null;
              }
              else
              {
                // Within the same field, moving to another box recognises the box that was written
                // in before, so each box is recognised once the pen leaves it.
                if (!object.Equals(m_xRecoBox, xctlHit) && m_xRecoBox != null && !object.Equals(m_xRecoBox, (CTextBox)xctlHit))
                {
                  RecognizeCTextBox(m_xRecoBox);
                }
              }
            }
            // ScribbleOut stroke, don't add it to the box or clear recoBox strokes
            if (xPendingStroke.Stroke.Gesture == Stroke.GestureType.ScribbleOut && xPendingStroke.Stroke.TabletStroke != null)
            {
              DeleteTabletStroke(xPendingStroke.Stroke.TabletStroke);
              CTextBox tmpBox = (CTextBox)xctlHit;
              foreach (Stroke xoStroke in tmpBox.UnrecoBoxStrokes)
              {
                DeleteTabletStroke(xoStroke.TabletStroke);
              }
              tmpBox.UnrecoBoxStrokes.Clear();
              foreach (Stroke xoStroke in tmpBox.UnrecoGroupStrokes)
              {
                DeleteTabletStroke(xoStroke.TabletStroke);
              }
              tmpBox.UnrecoGroupStrokes.Clear();
            }

            // Update the tracking variables
            if (_RecognizerMS != null)
            {
              // The box and its field are tracked as the pending recognition target even when the
              // timer is not started; in the None and DigitalPenBatched modes they wait for a
              // later flush or a forced call.
              m_xRecoBox = (CTextBox)xctlHit;
              m_xRecoGroup = (CTextField)xctlHit.Parent;
              if (xctlHit.ParentForm.CTextFieldRecognitionBehavior != CTextFieldRecognitionBehavior.None & xctlHit.ParentForm.CTextFieldRecognitionBehavior != CTextFieldRecognitionBehavior.DigitalPenBatched)
              {
                // This is a one-shot timer: the period of -1 means it fires once, and each new
                // stroke restarts the countdown, so recognition runs only after the pen has paused
                // for the interval.
                m_xCTextFieldRecoTimer.Change(m_nCTextFieldRecoTimerInterval, Timeout.Infinite);  //start reco timer here
              }
            }

            // Redraw
            if (!_bNoDisplayMode)
            {
              formCanvas.RedrawControl((CTextField)xctlHit.Parent);
            }
          }
          else if (xctlHit.GetType() == typeof(Freeform))
          {
            if (_RecognizerMS != null)
            {
              if (((Freeform)xctlHit).AutoRecognize)
              {

                //process the pending recognition if it's not for this freeform
                if (m_xRecoFreeform != null && !object.Equals(m_xRecoFreeform, xctlHit))
                {
                  //process timer events in order to prevent it from stepping on itself
                  m_xFreeformRecoTimer.Change(Timeout.Infinite, Timeout.Infinite);
                  RecognizeFreeform(m_xRecoFreeform, false);
                  m_xRecoFreeform = null;
                }

                m_xRecoFreeform = (Freeform)xctlHit;
                // As with character fields, the one-shot timer restarts on each stroke and is not
                // started in the None or DigitalPenBatched modes.
                if (xctlHit.ParentForm.FreeformRecognitionBehavior != FreeformRecognitionBehavior.None & xctlHit.ParentForm.FreeformRecognitionBehavior != FreeformRecognitionBehavior.DigitalPenBatched)
                  m_xFreeformRecoTimer.Change(m_nFreeformRecoTimerInterval, Timeout.Infinite);
              }
            }
          }
          else if (xctlHit.GetType().IsSubclassOf(typeof(Hotspot)))
          {
            if (xStroke.TabletStroke != null)
            {
              // Only the tablet copy is deleted; the stroke itself stays attached to the hotspot.
              DeleteTabletStroke(xStroke.TabletStroke);  //Clean up the Tablet-Stroke since it was added to a formcontrol. We don't delete the Stroke itself as GFS expects it.
            }
          }

          // Redraw
          if (!_bNoDisplayMode)
          {
            formCanvas.RedrawControl(xctlHit);
          }
        }
        else
        {
          //attach stroke to page only
          FormPage xpgActivePage = (FormPage)ActiveForm.Form.Pages[(ActiveForm.CurrentPage - 1)];
          // On a locked page the stroke is discarded and the page ink is not refreshed.
          if (xpgActivePage.Locked)
          {
            DeleteTabletStroke(xStroke.TabletStroke);
          }
          else
          {
            xpgActivePage.AddInk(xStroke);

            // Redraw
            if (!_bNoDisplayMode)
            {
              formCanvas.RefreshPageInk();
            }
          }
        }
      }
      else
      {
        // erase ink
        if (ActiveForm.Form.SessionPrefs.AllowErase & Locked == false)
        {
          if (xPendingStroke.FormControl != null)
          {
            xPendingStroke.FormControl.DeleteStroke(xPendingStroke.Stroke);

            //Update the freeform recognition too
            if (xPendingStroke.FormControl is Freeform && ((Freeform)xPendingStroke.FormControl).AutoRecognize)
            {
              RecognizeFreeform((Freeform)xPendingStroke.FormControl, false);
            }
          }
          else
          {
            xPendingStroke.FormPage.DeleteStroke(xPendingStroke.Stroke);
          }
        }
      }
    }

    protected void RecognizeCTextBox(CTextBox xBox)
    {
      bool lockTaken = false;
      try
      {
        if (_RecognizerMS is null)
        {
          return;
        }

        // Box-level recognition runs only in the BoxThenGroup and None modes; in the other modes
        // the boxes are recognised when the whole field is recognised.
        if (xBox.ParentForm.CTextFieldRecognitionBehavior != CTextFieldRecognitionBehavior.BoxThenGroup & xBox.ParentForm.CTextFieldRecognitionBehavior != CTextFieldRecognitionBehavior.None)
        {
          return;
        }

        // The lock is taken only after the early returns, and lockTaken guards the release, so the
        // finally block never exits a monitor that was not entered.
        Monitor.Enter(this, ref lockTaken);

        _RecognizerMS.RecognizeCTextBox(xBox);

        //Passover unrecognized strokes from box to group
        foreach (Stroke s in xBox.UnrecoBoxStrokes)
        {
          // Strokes the box pass could not use are carried over to the field, so the later group
          // pass can still see them.
          xBox.UnrecoGroupStrokes.Add(s);
        }
        xBox.UnrecoBoxStrokes.Clear();

        //Critical update here to make sure when we hit the cTextRecognize method that we don't add these strokes and they add later strokes again.
        //If we don't do this we could add 2x the strokes.
        xBox.CurrentInkData = null;

        //don't redraw during unit test
        if (!NoDisplayMode)
          formCanvas.RedrawControl((CTextField)m_xRecoBox.Parent);
      }
      finally
      {
        if (lockTaken)
        {
          Monitor.Exit(this);
        }
      }
    }

    public void RecognizeCTextField(CTextField xCTextField)
    {
      m_xRecoGroup = xCTextField;
      RecognizeCTextField(true);
    }

    protected void RecognizeCTextField(bool bForce)
    {
      bool lockTaken = false;
      try
      {
        if (_RecognizerMS is null)
        {
          return;
        }

        // The same monitor as RecognizeCTextBox serialises this with box recognition, because the
        // timer callback and pen strokes can both reach here.
        Monitor.Enter(this, ref lockTaken);

        if (m_xRecoGroup is null)
        {
          return;
        }

        // A timer or field switch does nothing in the None and DigitalPenBatched modes and drops
        // the pending targets; only a forced call from RecognizeCTextField(CTextField) recognises
        // in those modes.
        if (!(bForce))
        {
          if (m_xRecoGroup.ParentForm.CTextFieldRecognitionBehavior == CTextFieldRecognitionBehavior.None || m_xRecoGroup.ParentForm.CTextFieldRecognitionBehavior == CTextFieldRecognitionBehavior.DigitalPenBatched)
          {
            m_xRecoGroup = null;
            m_xRecoBox = null;
            return;
          }
        }
        // In these modes the boxes have not been recognised one at a time yet, so every box in the
        // field is recognised here before the group step.
        if (m_xRecoGroup.ParentForm.CTextFieldRecognitionBehavior == CTextFieldRecognitionBehavior.GroupOnly || m_xRecoGroup.ParentForm.CTextFieldRecognitionBehavior == CTextFieldRecognitionBehavior.DigitalPenBatched || m_xRecoGroup.ParentForm.CTextFieldRecognitionBehavior == CTextFieldRecognitionBehavior.None)
        {
          // recognize the boxes individually then group 
          foreach (CTextBox xCTBox in m_xRecoGroup.Boxes)
          {
            _RecognizerMS.RecognizeCTextBox(xCTBox);
            xCTBox.UnrecoBoxStrokes.Clear();
            //Critical update here to make sure when we hit the cTextRecognize method that we don't add these strokes and they add later strokes again.
            //If we don't do this we could add 2x the strokes.
            xCTBox.CurrentInkData = null;
            formCanvas.RedrawControl((CTextField)xCTBox.Parent);
          }
        }
        else
        {
          //If it's CTF picklist recognition mode we need to flush out the last box's ink first.
          //Individual boxes have been recognized already but the last box's ink fell to the recox set box recognition stuffs
          if (m_xRecoBox != null)
          {
            // In the other modes the earlier boxes were recognised as the pen left them, so only
            // the last written box still holds ink and must be flushed.
            _RecognizerMS.RecognizeCTextBox(m_xRecoBox);
            m_xRecoBox.UnrecoBoxStrokes.Clear();
            //don't redraw during unit test
            if (!NoDisplayMode)
              formCanvas.RedrawControl((CTextField)m_xRecoBox.Parent);

            m_xRecoBox.CurrentInkData = null;
            m_xRecoBox = null;
          }
        }

        //Note that we only update the values from the box text if we are in full lexicon mode
        if (m_xRecoGroup.Lexicon == Lexicon.Free)
        {
          try
          {
            m_xRecoGroup.SetCurrentDataFromBoxes();
          }
          catch (Exception ex)
          {
            Globals.LogException(ex);
          }
        }
        else
        {
          // If group recognition throws, the field is still set, with an empty value and zero
          // confidence.
          string result = "";
          double confidence = 0;
          try
          {
            // recognize the entire group against the lexicon
            _RecognizerMS.RecognizeCTextField(m_xRecoGroup, ref result, ref confidence);
          }
          catch (Exception ex)
          {
            Globals.LogException(ex);
          }
          //Clear recognition vars and unrecognized strokes strokes
          foreach (CTextBox xCTBox in m_xRecoGroup.Boxes)
          {
            // Pending box values and leftover strokes are cleared so the box results do not
            // compete with the group result that follows.
            xCTBox.PendingValue = "";
            xCTBox.PendingRecoEngine = "";
            xCTBox.PendingConfidence = 0;
            xCTBox.UnrecoBoxStrokes.Clear();
            xCTBox.UnrecoGroupStrokes.Clear();
          }
          //Put the result into CTextField
          Data d = m_xActiveForm.Form.CreateData();
          d.Value = result;
          d.EntryMode = DataEntryMode.Ink;
          d.RecoConfidence = confidence;
          m_xRecoGroup.SetCurrentData(d);
        }
        // Both tracking fields are cleared on every completed path, so the next stroke starts a
        // fresh recognition target.
        m_xRecoGroup = null;
        m_xRecoBox = null;
      }
      finally
      {
        if (lockTaken)
        {
          Monitor.Exit(this);
        }
      }
    }

    private void spltVerification_SplitterMoved(object sender, SplitterEventArgs e)
    {
      //If form is not open we don't want an auto width adjustment saved
      if (_bShowVerificationWindow)
      {
        // The splitter position is saved only while the panel is shown, so the automatic layout
        // used while no form is open never overwrites the saved preference.
        Globals.Prefs.Set("VerificationHeight", spltVerification.SplitPosition);
        if (_VerificationWindowSizeChanged != null)
          _VerificationWindowSizeChanged(this, null);
      }
    }

    protected void spltValidation_SplitterMoved(object sender, SplitterEventArgs e)
    {
      Console.WriteLine("[spltValidation_SplitterMoved] spltValidation.SplitPosition: " + spltValidation.SplitPosition);
      //If form is not open we don't want an auto width adjustment saved
      if (_bShowValidationWindow)
      {
        Globals.Prefs.Set("ValidationWidth", spltValidation.SplitPosition);
        //send a hook for auto resize callback
        if (_ValidationWindowSizeChanged != null)
          _ValidationWindowSizeChanged(this, null);

      }
    }

    private void spltTrees_SplitterMoved(object sender, SplitterEventArgs e)
    {
      //If form is not open we don't want an auto width adjustment saved
      if (_bShowValidationWindow)
      {
        //When the validation window is hidden the control goes to 0 width
        if (ucValidation.Size.Height > 0)
        {
          Globals.Prefs.Set("AllFieldsHeight", ucValidation.spltTrees.SplitPosition);
        }
      }
    }

    private void pictureBox1_SizeChanged(object sender, EventArgs e)
    {

    }
    internal static void CTextFieldReco(MiFormsComponent xComp)
    {
      xComp.RecognizeCTextField(false);
    }
    protected void HandleCTextfieldRecoTimer(object state)
    {
      if (!_bNoDisplayMode)
      {
        // Timer callbacks run on a pool thread, so recognition is marshalled to the UI thread with
        // Invoke; in no-display mode there is no handle to invoke on, and it runs directly.
        Invoke(ctextfieldReco, new object[] { this });
      }
      else
      {
        //While testing if this fires during an NUnit 'NoDisplay' script, we block it.
        //Otherwise we will collide with the unit Test which also does the Reco like this.
        RecognizeCTextField(false);
      }
    }
    internal static void FreeformReco(MiFormsComponent xComp, Freeform freeform)
    {
      xComp.RecognizeFreeform(freeform);
    }

    protected void HandleFreeformRecoTimer(object state)
    {
      // The target is captured before the call and the field is cleared afterwards, so a freeform
      // set by a stroke during the recognition is dropped.
      object[] recoArgs = new object[] { this, m_xRecoFreeform };
      if (!_bNoDisplayMode)
      {
        Invoke(freeformReco, recoArgs);
      }
      else
      {
        //While testing if this fires during an NUnit 'NoDisplay' script, we block it.
        //Otherwise we will collide with the unit Test which also does the Reco like this.
        RecognizeFreeform(m_xRecoFreeform, false);
      }
      m_xRecoFreeform = null;
    }

    //-----------------------Event Handlers

    // Hotspot event handler
    protected void HandleHotspot(object sender, EventArgs e)
    {
      Hotspot xHotspot = (Hotspot)sender;

      if (ActiveForm is not null)
      {
        // Hotspots belonging to a form other than the active one are ignored.
        if (object.ReferenceEquals(xHotspot.ParentForm, ActiveForm.Form))
        {
          switch (xHotspot.Type)
          {
            case HotspotType.PenProperties:
              PenPropertiesHotspot xPPHotspot = (PenPropertiesHotspot)xHotspot;
              Pen tmpPen = new Pen();
              // The hotspot colour is cloned, so later changes to the pen do not alter the
              // hotspot.
              tmpPen.Color = Color.Clone(xPPHotspot.PenColor);
              tmpPen.Transparency = (byte)xPPHotspot.PenTransparency;
              tmpPen.Width = (float)xPPHotspot.PenWidth;
              CurrentPen = tmpPen;
              break;
            case HotspotType.Save:
              FormAction_Save(ActiveForm);
              break;
            case HotspotType.Finish:
              FormAction_Finish(ActiveForm);
              break;
            case HotspotType.Page:
              int nPageNum = System.Convert.ToInt32(xHotspot.DesignValue);
              // Page hotspots outside 1 to Pages.Count, or pointing at the current page, are
              // ignored.
              if (nPageNum > 0 & nPageNum <= ActiveForm.Form.Pages.Count)
              {
                if (nPageNum != ActiveForm.CurrentPage)
                  GotoPage(ActiveForm, System.Convert.ToInt32(xHotspot.DesignValue));
              }
              break;
          }
        }
      }
    }

    internal static void ChangeAllFields(UCValidation ucValidation, Form xForm)
    {
      ucValidation.ChangeAllFields(xForm);
    }

    internal static void AddValidations(UCValidation ucValidation, Form xForm)
    {
      ucValidation.UpdateValidations(xForm);
    }

    internal static void UpdateLowConf(UCValidation ucValidation, CTextField xField)
    {
      ucValidation.UpdateLowConf(xField);
    }

    internal static void UpdateAllLowConf(UCValidation ucValidation, LoadedForm xForm)
    {
      ucValidation.UpdateAllLowConf(xForm);
    }
    internal static void UpdateVerification(UCVerification ucVerification, FormControl xControl, bool bFormClose)
    {
      ucVerification.ShowField(xControl, bFormClose);
    }

    protected void Validate(Form xForm, FormControl xControl)
    {
      Validate(xForm, xControl, false);
    }

    protected void Validate(Form xForm, FormControl xControl, bool triggerAllAutoValidation)
    {

      // Don't fire validation events if the list of validation events is being replaced
      // or if the form is closing
      if (_bInUpdate) return;

      // Fire AutoValidate event
      OnAutoValidateEventArgs tmpAutoValOnAutoValidateEventArgs = new OnAutoValidateEventArgs(xControl, triggerAllAutoValidation);
      xForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.OnAutoValidate, ScriptEventClass.Form, "", tmpAutoValOnAutoValidateEventArgs);
      tmpAutoValOnAutoValidateEventArgs.Control = null;
      tmpAutoValOnAutoValidateEventArgs = null;

      // Fire Validate event
      OnValidateEventArgs tmpOnValidateEventArgs = new OnValidateEventArgs(xControl);
      xForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.OnValidate, ScriptEventClass.Form, "", tmpOnValidateEventArgs);
      tmpOnValidateEventArgs.Control = null;
      tmpOnValidateEventArgs = null;

      // Update validation display
      if (xForm.LoadedForm == ActiveForm)
        UpdateValidationRules();

      // Fire FormValidated event
      if (_Validated != null)
      {
        FormValidatedEventArgs FormValidatedEventArgs = new FormValidatedEventArgs();
        FormValidatedEventArgs._Form = xForm;
        _Validated(this, FormValidatedEventArgs);
        FormValidatedEventArgs._Form = null;
        FormValidatedEventArgs = null;
      }

    }

    internal void ValidationsChanged(Form xForm, bool errorAdded, bool errorRemoved, string valRuleID)
    {
      // Update validation display
      if (xForm.LoadedForm == ActiveForm)
        UpdateValidationRules();
      // Fire InvalidationDetected event
      if (errorAdded)
      {
        Scripting.ValidationRuleViolatedEventArgs evtArgs = new Scripting.ValidationRuleViolatedEventArgs(valRuleID);
        xForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.InvalidationDetected, ScriptEventClass.Form, "", evtArgs);
        // Fire ValidationRuleViolated event
        if (_ValidationRuleViolated != null)
        {
          ValidationRuleViolatedEventArgs ValidationRuleViolatedEventArgs = new ValidationRuleViolatedEventArgs();
          ValidationRuleViolatedEventArgs._Form = xForm;
          ValidationRuleViolatedEventArgs._ValidationRuleID = valRuleID;
          _ValidationRuleViolated(this, ValidationRuleViolatedEventArgs);
        }
      }
      // Fire ValidationDetected event
      if (errorRemoved)
      {
        Scripting.ValidationRuleSatisfiedEventArgs evtArgs = new Scripting.ValidationRuleSatisfiedEventArgs(valRuleID);
        xForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.ValidationDetected, ScriptEventClass.Form, "", evtArgs);
        // Fire ValidationRuleSatisfied event
        if (_ValidationRuleSatisfied != null)
        {
          ValidationRuleSatisfiedEventArgs ValidationRuleSatisfiedEventArgs = new ValidationRuleSatisfiedEventArgs();
          ValidationRuleSatisfiedEventArgs._Form = xForm;
          ValidationRuleSatisfiedEventArgs._ValidationRuleID = valRuleID;
          _ValidationRuleSatisfied(this, ValidationRuleSatisfiedEventArgs);
        }
      }
      // Fire FormValidated event
      if (_Validated != null)
      {
        FormValidatedEventArgs FormValidatedEventArgs = new FormValidatedEventArgs();
        FormValidatedEventArgs._Form = xForm;
        _Validated(this, FormValidatedEventArgs);
      }
    }


    // Control Event Handlers
    //  These are for events in the Control class
    protected void HandleControlInkAdded(object sender, EventArgs e)
    {
      FormControl xControl = (FormControl)sender;
      // Fire AfterInkAdded event

      // updating of verification view should always take precedence
      if (_bShowVerificationWindow)
      {
        // If this control happens to be the one being viewed in the verification panel, need to update
        if (object.ReferenceEquals(ucVerification.CurrentControl, xControl) || (xControl is Checkbox && object.ReferenceEquals(xControl.Parent, ucVerification.CurrentControl)))
        {
          UpdateVerificationView(xControl, false);
        }
      }

      AfterInkAddedEventArgs tmpEvtArgs = new AfterInkAddedEventArgs(xControl, null);
      xControl.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ControlScriptEvent.AfterInkAdded, ScriptEventClass.Control, xControl.Name, tmpEvtArgs);
      if (xControl.ParentForm is not null)
      {
        xControl.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.AfterInkAdded, ScriptEventClass.Form, "", tmpEvtArgs);
      }
      tmpEvtArgs.Control = null;
      tmpEvtArgs = null;

      // Only fire events if events through script are NOT disabled.
      if (xControl.ParentForm is not null)
      {
        Validate(xControl.ParentForm, xControl);
        if (xControl.ParentForm is not null && !xControl.ParentForm.LoadedForm.EvtDispatcher.Disabled && _InkAdded != null)
        {
          FormInkAddedEventArgs FormInkAddedEventArgs = new FormInkAddedEventArgs();
          FormInkAddedEventArgs._Form = xControl.ParentForm;
          FormInkAddedEventArgs._Page = xControl.ParentPage;
          FormInkAddedEventArgs._Control = xControl;
          _InkAdded(this, FormInkAddedEventArgs);
        }
      }
    }

    protected void HandleControlInkRemoved(object sender, EventArgs e)
    {
      FormControl xControl = (FormControl)sender;
      // If this control happens to be the one being viewed in the verification panel, need to update
      if (_bShowVerificationWindow)
      {
        if (object.ReferenceEquals(ucVerification.CurrentControl, xControl) || (xControl is Checkbox && object.ReferenceEquals(xControl.Parent, ucVerification.CurrentControl)))
        {
          UpdateVerificationView(xControl, false);
        }
      }

      // Fire AfterInkRemoved event
      AfterInkRemovedEventArgs tmpEvtArgs = new AfterInkRemovedEventArgs(xControl, null);
      xControl.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ControlScriptEvent.AfterInkRemoved, ScriptEventClass.Control, xControl.Name, tmpEvtArgs);
      if (xControl.ParentForm is not null)
      {
        xControl.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.AfterInkRemoved, ScriptEventClass.Form, "", tmpEvtArgs);
      }
      tmpEvtArgs.Control = null;
      tmpEvtArgs = null;

      // Only fire events through script if events are NOT disabled
      if (xControl.ParentForm is not null)
      {
        Validate(xControl.ParentForm, xControl);
        if (!xControl.ParentForm.LoadedForm.EvtDispatcher.Disabled && _InkRemoved != null)
        {
          FormInkRemovedEventArgs FormInkRemovedEventArgs = new FormInkRemovedEventArgs();
          FormInkRemovedEventArgs._Form = xControl.ParentForm;
          FormInkRemovedEventArgs._Page = xControl.ParentPage;
          FormInkRemovedEventArgs._Control = xControl;
          _InkRemoved(this, FormInkRemovedEventArgs);
          FormInkRemovedEventArgs._Form = null;
          FormInkRemovedEventArgs._Page = null;
          FormInkRemovedEventArgs._Control = null;
          FormInkRemovedEventArgs = null;
        }
      }
    }

    protected void HandleRecognitionThresholdChanged(object sender, EventArgs e)
    {
      Form xForm = (Form)sender;
      // Just re-draw the page if this Form is loaded
      if (xForm.LoadedForm is not null)
      {
        // A threshold change affects only how the page is drawn, so it is redrawn only when the
        // changed form is active.
        if (xForm.LoadedForm == m_xActiveForm)
          DisplayPage();
      }
    }

    internal void HandleSubformLoaded(object sender, Form.SubformEventArgs e)
    {
      // Update validation display
      Validate((Form)sender, null);

      // Fire SubformLoaded event
      AfterSubformLoadedEventArgs tmpEvtArgs = new AfterSubformLoadedEventArgs(e.SubformSession);
      ((Form)sender).LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.AfterSubformLoaded, ScriptEventClass.Form, "", tmpEvtArgs);
    }

    internal void HandleSubformRemoved(object sender, Form.SubformEventArgs e)
    {
      // Update validation display
      Validate((Form)sender, null);

      // Fire SubformRemoved event
      AfterSubformRemovedEventArgs tmpEvtArgs = new AfterSubformRemovedEventArgs(e.SubformSession);
      ((Form)sender).LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.AfterSubformRemoved, ScriptEventClass.Form, "", tmpEvtArgs);
    }

    // Page Event Handlers
    //  These are for events in the Page class
    protected void HandlePageInkAdded(object sender, EventArgs e)
    {
      FormPage xPage = (FormPage)sender;
      // Fire AfterInkAdded event
      AfterInkAddedEventArgs tmpAfterInkAdddedEvtArgs = new AfterInkAddedEventArgs(null, xPage);
      xPage.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)PageScriptEvent.AfterInkAdded, ScriptEventClass.Page, xPage.Name, tmpAfterInkAdddedEvtArgs);
      if (xPage.ParentForm is not null)
      {
        xPage.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.AfterInkAdded, ScriptEventClass.Form, "", tmpAfterInkAdddedEvtArgs);
      }
      tmpAfterInkAdddedEvtArgs.Page = null;
      tmpAfterInkAdddedEvtArgs = null;

      // Only fire events if events through script are NOT disabled.
      if (xPage.ParentForm is not null)
      {
        Validate(xPage.ParentForm, null);
        if (!xPage.ParentForm.LoadedForm.EvtDispatcher.Disabled && _InkAdded != null)
        {
          FormInkAddedEventArgs FormInkAddedEventArgs = new FormInkAddedEventArgs();
          FormInkAddedEventArgs._Form = (Form)xPage.Parent;
          FormInkAddedEventArgs._Page = xPage;
          _InkAdded(this, FormInkAddedEventArgs);
          FormInkAddedEventArgs._Form = null;
          FormInkAddedEventArgs._Page = null;
          FormInkAddedEventArgs = null;
        }
      }
    }

    protected void HandleDataChanged(object sender, EventArgs e)
    {
      FormControl xControl = (FormControl)sender;
      DataChangedEventArgs xOldData = (DataChangedEventArgs)e;
      // Fire AfterSetData event
      AfterSetDataEventArgs tmpEvtArgs = new AfterSetDataEventArgs(xControl);
      xControl.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ControlScriptEvent.AfterSetData, ScriptEventClass.Control, xControl.Name, tmpEvtArgs);
      if (xControl.ParentForm is not null)
      {
        xControl.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.AfterSetData, ScriptEventClass.Form, "", tmpEvtArgs);
      }
      tmpEvtArgs.Control = null;
      tmpEvtArgs = null;

      // Only fire events through script if events are NOT disabled
      if (xControl.ParentForm is not null)
      {
        Validate(xControl.ParentForm, xControl);

        if (_bShowVerificationWindow)
        {
          // If this control happens to be the one being viewed in the verification panel, need to update
          if (object.ReferenceEquals(ucVerification.CurrentControl, xControl) || (xControl is Checkbox && object.ReferenceEquals(xControl.Parent, ucVerification.CurrentControl)))
          {
            UpdateVerificationView(xControl, false);
          }
        }
        else
        {
          // Track the control so that whenever the user switches to verification,
          // the correct data can be displayed
          _VerificationTrackingControl = xControl;
        }

        // Only character fields carry a confidence icon, so only they update the low-confidence
        // display.
        if (xControl is CTextField)
        {
          // Set the control's icon based on the new Data
          UpdateLowConfFields(xControl);
        }


        if (!xControl.ParentForm.LoadedForm.EvtDispatcher.Disabled && _DataChanged != null)
        {
          FormDataChangedEventArgs FormDataChangedEventArgs = new FormDataChangedEventArgs();
          FormDataChangedEventArgs._Form = xControl.ParentForm;
          FormDataChangedEventArgs._Page = xControl.ParentPage;
          FormDataChangedEventArgs._Control = xControl;
          _DataChanged(this, FormDataChangedEventArgs);
        }
      }
    }

    //  These are for events in the Control class
    protected void HandleHighlightChanged(object sender, EventArgs e)
    {
      FormControl xControl = (FormControl)sender;
      // Fire FormHighlightChanged event
      if (!xControl.ParentForm.LoadedForm.EvtDispatcher.Disabled && _HighlightChanged != null)
      {
        FormHighlightChangedEventArgs FormHighlightChangedEventArgs = new FormHighlightChangedEventArgs();
        FormHighlightChangedEventArgs._Form = xControl.ParentForm;
        FormHighlightChangedEventArgs._Control = xControl;
        _HighlightChanged(this, FormHighlightChangedEventArgs);
      }
    }

    protected void HandleLockChanged(object sender, EventArgs e)
    {
      FormControl xControl = (FormControl)sender;
      // Fire FormLockChanged event
      if (!xControl.ParentForm.LoadedForm.EvtDispatcher.Disabled && _LockChanged != null)
      {
        FormLockChangedEventArgs FormLockChangedEventArgs = new FormLockChangedEventArgs();
        FormLockChangedEventArgs._Form = xControl.ParentForm;
        FormLockChangedEventArgs._Control = xControl;
        _LockChanged(this, FormLockChangedEventArgs);
      }
    }

    protected void HandlePicklistItemsChanged(object sender, EventArgs e)
    {
      Picklist xPicklist = (Picklist)sender;
      // Fire FormPicklistChanged event
      if (!xPicklist.ParentForm.LoadedForm.EvtDispatcher.Disabled && _PicklistItemsChanged != null)
      {
        PicklistItemsChangedEventArgs PicklistItemsChangedEventArgs = new PicklistItemsChangedEventArgs();
        PicklistItemsChangedEventArgs._Form = xPicklist.ParentForm;
        PicklistItemsChangedEventArgs._Picklist = xPicklist;
        _PicklistItemsChanged(this, PicklistItemsChangedEventArgs);
      }
    }

    protected void HandlePropertyChanged(object sender, EventArgs e)
    {
      if (sender is Picklist)
      {
        Picklist xPicklist = (Picklist)sender;
        // Fire FormPropertyChanged event
        if (!xPicklist.ParentForm.LoadedForm.EvtDispatcher.Disabled && _PicklistFontChanged != null)
        {
          PicklistFontChangedEventArgs PicklistFontChangedEventArgs = new PicklistFontChangedEventArgs();
          PicklistFontChangedEventArgs._Form = xPicklist.ParentForm;
          PicklistFontChangedEventArgs._Picklist = xPicklist;
          _PicklistFontChanged(this, PicklistFontChangedEventArgs);
        }
      }
      else if (sender is InkEdit)
      {
        var xInk = (InkEdit)sender;
        // Fire FormPropertyChanged event
        if (!xInk.ParentForm.LoadedForm.EvtDispatcher.Disabled && _InkEditFontChanged != null)
        {
          InkEditFontChangedEventArgs InkEditFontChangedEventArgs = new InkEditFontChangedEventArgs();
          InkEditFontChangedEventArgs._Form = xInk.ParentForm;
          InkEditFontChangedEventArgs._InkEdit = xInk;
          _InkEditFontChanged(this, InkEditFontChangedEventArgs);
        }
      }
    }

    protected void HandleRowSelectionChanged(object sender, EventArgs e)
    {
      Grid xGrid = (Grid)sender;
      // Fire RowSelectionChanged event
      if (!xGrid.ParentForm.LoadedForm.EvtDispatcher.Disabled && _GridRowSelectionChanged != null)
      {
        GridRowSelectionChangedEventArgs GridRowSelectionChangedEventArgs = new GridRowSelectionChangedEventArgs();
        GridRowSelectionChangedEventArgs._Form = xGrid.ParentForm;
        GridRowSelectionChangedEventArgs._Grid = xGrid;
        _GridRowSelectionChanged(this, GridRowSelectionChangedEventArgs);
      }
    }

    protected void HandleGridPropertiesChanged(object sender, EventArgs e)
    {
      GridProperties xProps = (GridProperties)sender;
      Grid xGrid = (Grid)xProps.Parent;
      // Fire GridPropertiesChanged event
      if (!xGrid.ParentForm.LoadedForm.EvtDispatcher.Disabled && _GridPropertiesChanged != null)
      {
        GridPropertiesChangedEventArgs GridPropertiesChangedEventArgs = new GridPropertiesChangedEventArgs();
        GridPropertiesChangedEventArgs._Form = xGrid.ParentForm;
        GridPropertiesChangedEventArgs._Grid = xGrid;
        _GridPropertiesChanged(this, GridPropertiesChangedEventArgs);
      }
    }

    internal static void RedrawControl(MiFormsComponent xComp, FormControl xControl)
    {
      // Is this control on a FormPage?  If not, ignore
      if (object.ReferenceEquals(xControl.ParentForm.LoadedForm, xComp.ActiveForm) == false)
      {
        return;
      }
      // Is this control on the current FormPage?  If not, ignore
      if ((long)xControl.ParentPage.Number != xComp.ActiveForm.CurrentPage)
      {
        return;
      }

      // Checkboxes and character boxes are drawn as part of their group or field, so the parent is
      // redrawn instead.
      if (xControl is Checkbox)
      {
        xComp.formCanvas.RedrawControl((CheckboxGroup)xControl.Parent);
      }
      else if (xControl is CTextBox)
      {
        xComp.formCanvas.RedrawControl((CTextField)xControl.Parent);
      }
      else
      {
        xComp.formCanvas.RedrawControl(xControl);
      }
    }

    // Queue the specified control to be redrawn.  MAY NOT ACTUALLY REDRAW!
    protected void HandleRedrawControl(object sender, EventArgs e)
    {
      //While testing if this fires during an NUnit 'NoDisplay' script, we block it.
      if (!_bNoDisplayMode && !_bInUpdate)
      {
        // Redraws are marshalled through the validation panel's handle so that changes raised off
        // the UI thread draw on it; nothing is drawn in no-display mode or during an update.
        ucValidation.Invoke(redrawControl, new object[] { this, (FormControl)sender });
      }
    }

    private void CTextField_DateTimeValidationResults(object sender, DateTimeValidationEventArgs e)
    {
      FormControl xControl = (FormControl)sender;

      // Fire DateTimeEval event
      AfterDateTimeEvalEventArgs tmpEvtArgs = new AfterDateTimeEvalEventArgs(xControl, e.ValidDateTime, e.IncompleteInput, e.FieldExpectsDate, e.FieldExpectsTime);
      xControl.ParentForm.LoadedForm.EvtDispatcher.FireEvent((int)ScriptEvent.AfterDateTimeEval, ScriptEventClass.Form, "", tmpEvtArgs);
      tmpEvtArgs.Control = null;
      tmpEvtArgs = null;
    }
  }
}
