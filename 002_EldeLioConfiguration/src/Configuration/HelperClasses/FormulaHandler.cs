/*
 * Manages one formula stored as a string parameter on a MAL node, with a backup copy kept under
 * the same parameter name plus "_backup". Validation first asks the workspace owner to check the
 * text and fill the list of operands it uses. If that passes, DoExport runs the syntax converter
 * and the muParser check, and the outcome goes to the node's LoggerObject status. After each
 * validation the handler listens to NodeChanged on the operands it found, so renames are written
 * back into the formula and other changes trigger a fresh validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.Model.Devices;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Runtime.CompilerServices;

namespace EldeLio.Configuration.HelperClasses
{
  public class FormulaHandler
  {
    public IMalNode MalNode { get; private set; }
    public readonly string FormulaParameterName;
    public Type FormulaOwnerType { get { return MalNode.Extension.GetType(); } }
    public string FormulaString
    {
      get { return (string)MalNode.GetParameter(FormulaParameterName); }
      private set { MalNode.SetParameter(FormulaParameterName, value); }
    }
    public string BackupFormulaString
    {
      get { return (string)MalNode.GetParameter(FormulaParameterName + "_backup"); }
      set { MalNode.SetParameter(FormulaParameterName + "_backup", value); }
    }
    public LoggerObject.UniqueStatusId FormulaErrorStatusId { get; set; }
    /// <summary>
    /// Rebuilt by every validation; it decides which nodes IsNodeIncluded reports and which nodes
    /// DoExport hands to muParser.
    /// </summary>
    private List<IFormulaOperand> _operandsInFormula = new List<IFormulaOperand>();
    private FormulaWorkspaceOwner _workspaceOwner;

    /// <summary>
    /// Starts with no calctables, plain mean and the generic invalid-formula status id; the caller
    /// can change the mean mode and the status id afterwards.
    /// </summary>
    public FormulaHandler(IMalNode malNode, string parameterName, FormulaWorkspaceOwner workspaceOwner)
    {
      MalNode = malNode;
      FormulaParameterName = parameterName;
      _workspaceOwner = workspaceOwner;
      MeanIsMovingavg = false;
      FormulaErrorStatusId = LoggerObject.UniqueStatusId.ErrorFormulaInvalid;
      Calctables = new List<FormulaSyntaxConverter.Calctable>();
    }

    ~FormulaHandler()
    {
      DisposeListOperandsInFormula();
    }

    /// <summary>
    /// Non-null event args mean a reference or name change, which is patched into the text. Null
    /// args mean the operand node itself changed, and the formula is checked again only while this
    /// node still belongs to a system.
    /// </summary>
    private void Operand_NodeChanged(object sender, ReferenceChangedEventArgs e)
    {
      // Check if operand NodeChanged event is related to Reference
      if (e != null)
      {
        ReplaceName(e);
        return;
      }

      // Node might be deleted(becomes orphan) or re-validated
      if (MalNode.MalSystem != null)
      {
        // check again the formula validity
        string err = ValidateFormula();
        ((LoggerObject)MalNode.Extension).ManageErrorStatus(FormulaErrorStatusId, err, !string.IsNullOrEmpty(err));
      }
    }

    public void ReplaceName(ReferenceChangedEventArgs args)
    {
      // check if OldName exist in the formula 
      string formula = FormulaString;
      // Nothing is written when neither the wrapped old name nor the wrapped old value appears.
      // The value is replaced before the name, and assigning FormulaString writes the node
      // parameter directly.
      if (!formula.Contains(SyntaxConverterBase.WrapVariableIPE(args.OldName)) &&
           !formula.Contains(SyntaxConverterBase.WrapVariableIPE(args.OldValue)))
        return;

      // If reference value changes, here update It
      formula = formula.Replace(SyntaxConverterBase.WrapVariableIPE(args.OldValue), SyntaxConverterBase.WrapVariableIPE(args.NewValue));
      // The Name of the signal sinch the reference change
      formula = formula.Replace(SyntaxConverterBase.WrapVariableIPE(args.OldName), SyntaxConverterBase.WrapVariableIPE(args.NewName));
      FormulaString = formula;
    }

    private void DisposeListOperandsInFormula()
    {
      // Handlers are detached before the list is cleared; clearing first would leave subscriptions
      // that could no longer be reached for removal.
      RegisterOperandNodeChangedEventHandler(false);
      _operandsInFormula.Clear();
    }

    private void RegisterOperandNodeChangedEventHandler(bool register)
    {
      foreach (var op in _operandsInFormula)
      {
        if (register)
        {
          op.NodeChanged += Operand_NodeChanged;
        }
        else
        {
          op.NodeChanged -= Operand_NodeChanged;
        }
      }
    }

    public bool MeanIsMovingavg { get; set; }
    private string ConversionError { get; set; }
    private string MuParserError { get; set; }
    public List<Tuple<string, string, bool>> Signals
    {
      // Builds a new list on each read from every channel of the node's system, as (Name,
      // Reference, Active).
      get { return MalNode.MalSystem.GetChannelList().Select(x => new Tuple<string, string, bool>(x.Name, x.Reference, x.Active)).ToList(); }
    }
    public List<string> UsedOperands { get; private set; }
    public List<FormulaSyntaxConverter.Calctable> Calctables { get; private set; }

    public bool IsNodeIncluded(IMalNode node)
    {
      return _operandsInFormula.Any(o => o.MalNode == node);
    }

    public string ValidateFormula(bool manageStatus = false)
    {
      return ValidateFormula(FormulaString, manageStatus);
    }

    public void RemoveFormulaIfNecessary()
    {
      // The owner may be null from the constructor, so it is fetched lazily from the node's
      // LoggerObject, both here and in validation.
      if (_workspaceOwner == null)
        _workspaceOwner = ((LoggerObject)MalNode.Extension).GetFormulaWorkspaceOwner();
      _workspaceOwner.RemoveFormula(this);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public string ValidateFormulaInline(string formulaString, out UInt32 retCode, bool manageStatus = false)
    {
      // Drops the previous run's subscriptions because the owner's check refills
      // _operandsInFormula through the ref argument.
      DisposeListOperandsInFormula();
      if (_workspaceOwner == null)
        _workspaceOwner = ((LoggerObject)MalNode.Extension).GetFormulaWorkspaceOwner();

      var result = _workspaceOwner.ValidateFormula(formulaString, this, ref _operandsInFormula, out retCode);
      if (string.IsNullOrEmpty(result))
      {
        // Error reset
        ConversionError = string.Empty;
        MuParserError = string.Empty;
        // DoExport sets these only on failure, so they are cleared first. A conversion error is
        // reported in preference to a muParser error, and when conversion fails muParser is never
        // reached.
        DoExport(formulaString);
        if (string.IsNullOrEmpty(ConversionError))
        {
          if (!string.IsNullOrEmpty(MuParserError))
            result = "muParser: " + MuParserError;
        }
        else
          result = "FormulaConverter: " + ConversionError;
      }
      // With manageStatus false, the status is updated with the message but flagged as no error,
      // and the message is returned. With manageStatus true, a failure is flagged and an empty
      // string is returned.
      bool haserrors = false;
      if (manageStatus)
        haserrors = !string.IsNullOrEmpty(result);

      // UsedOperands is refreshed only when validation fails; a successful run keeps the earlier
      // value.
      if (!string.IsNullOrEmpty(result))
        UsedOperands = FormulaWorkspaceOwner.GetVariableNames(formulaString);
      ((LoggerObject)MalNode.Extension).ManageErrorStatus(FormulaErrorStatusId, result, haserrors);

      // Subscribes to the operands found by this run, so later renames or changes of those nodes
      // reach Operand_NodeChanged.
      RegisterOperandNodeChangedEventHandler(true);
      return manageStatus ? string.Empty : result;
    }

    public string ValidateFormula(string formulaString, bool manageStatus = false)
    {
      UInt32 retCode;
      return ValidateFormulaInline(formulaString, out retCode, manageStatus);
    }

    public string ValidateFormulaWithReturnCode(out UInt32 retCode, bool manageStatus = false)
    {
      return ValidateFormulaInline(FormulaString, out retCode, manageStatus);
    }

    public string ValidateFormulaWithReturnCode(string formulaString, out UInt32 retCode, bool manageStatus = false)
    {
      return ValidateFormulaInline(formulaString, out retCode, manageStatus);
    }

    public string DoExport()
    {
      return DoExport(FormulaString);
    }

    public string DoExport(string formulaString)
    {
      // Conversion uses the current channel list and MeanIsMovingavg. On a converter error, the
      // error text is stored, an empty string is returned and Calctables keeps its earlier value.
      var fsc = new FormulaSyntaxConverter(formulaString, Signals, MeanIsMovingavg, MalNode.Name);
      if (fsc.Error.ErrorCode != SyntaxConverterErrorCode.NoError)
      {
        ConversionError = fsc.Error.ToString();
        return string.Empty;
      }
      string exp = fsc.ExpressionCTC;
      Calctables = fsc.Calctables;

      // The operand nodes come from the most recent validation, and the list is empty before the
      // first one.
      var efList = _operandsInFormula.Select(operand => operand.MalNode).ToList();
      muParserHelper mp = new muParserHelper(MalNode.MalSystem);
      MuParserError = mp.ValidateExpression(exp, efList, Calctables);
      // The muParser result is only stored in MuParserError, and the caller receives the converted
      // term as mapped by TermToNamespace.
      return mp.TermToNamespace(exp);
    }
  }
}
