using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace ESRI.ArcGIS.JTXUI.Properties
{
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("ESRI.ArcGIS.JTXUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, resourceCulture);
        }

        private static string GetText(string name)
        {
            return ResourceManager.GetString(name, resourceCulture);
        }

        internal static Bitmap AlignBottomBitmap { get { return GetBitmap("AlignBottomBitmap"); } }
        internal static Bitmap AlignCenterHorizBitmap { get { return GetBitmap("AlignCenterHorizBitmap"); } }
        internal static Bitmap AlignCenterVerticalBitmap { get { return GetBitmap("AlignCenterVerticalBitmap"); } }
        internal static Bitmap AlignLeftBitmap { get { return GetBitmap("AlignLeftBitmap"); } }
        internal static Bitmap AlignRightBitmap { get { return GetBitmap("AlignRightBitmap"); } }
        internal static Bitmap AlignTopBitmap { get { return GetBitmap("AlignTopBitmap"); } }
        internal static Bitmap AutoRun16 { get { return GetBitmap("AutoRun16"); } }
        internal static string CannotCommit { get { return GetText("CannotCommit"); } }
        internal static string CannotInitializeWorkflow { get { return GetText("CannotInitializeWorkflow"); } }
        internal static string CannotModify { get { return GetText("CannotModify"); } }
        internal static string CannotValidateWorkflowErrorChoice { get { return GetText("CannotValidateWorkflowErrorChoice"); } }
        internal static string CannotValidateWorkflowErrorCompareChoice { get { return GetText("CannotValidateWorkflowErrorCompareChoice"); } }
        internal static string CannotValidateWorkflowFundamentalError { get { return GetText("CannotValidateWorkflowFundamentalError"); } }
        internal static string CaptionAlignBottom { get { return GetText("CaptionAlignBottom"); } }
        internal static string CaptionAlignCenter { get { return GetText("CaptionAlignCenter"); } }
        internal static string CaptionAlignCenterHoriz { get { return GetText("CaptionAlignCenterHoriz"); } }
        internal static string CaptionAlignCenterVert { get { return GetText("CaptionAlignCenterVert"); } }
        internal static string CaptionAlignLeft { get { return GetText("CaptionAlignLeft"); } }
        internal static string CaptionAlignRight { get { return GetText("CaptionAlignRight"); } }
        internal static string CaptionAlignTop { get { return GetText("CaptionAlignTop"); } }
        internal static string CaptionAssignStep { get { return GetText("CaptionAssignStep"); } }
        internal static string CaptionAutoRunCurrentStep { get { return GetText("CaptionAutoRunCurrentStep"); } }
        internal static string CaptionChangeStepPercentage { get { return GetText("CaptionChangeStepPercentage"); } }
        internal static string CaptionCheckCurrentStep { get { return GetText("CaptionCheckCurrentStep"); } }
        internal static string CaptionClearWorkflow { get { return GetText("CaptionClearWorkflow"); } }
        internal static string CaptionCommitWorkflow { get { return GetText("CaptionCommitWorkflow"); } }
        internal static string CaptionContinuousZoom { get { return GetText("CaptionContinuousZoom"); } }
        internal static string CaptionDeleteObject { get { return GetText("CaptionDeleteObject"); } }
        internal static string CaptionDistributeHorizontal { get { return GetText("CaptionDistributeHorizontal"); } }
        internal static string CaptionDistributeVertical { get { return GetText("CaptionDistributeVertical"); } }
        internal static string CaptionDrawPath { get { return GetText("CaptionDrawPath"); } }
        internal static string CaptionFitToWindow { get { return GetText("CaptionFitToWindow"); } }
        internal static string CaptionFixedZoomIn { get { return GetText("CaptionFixedZoomIn"); } }
        internal static string CaptionFixedZoomOut { get { return GetText("CaptionFixedZoomOut"); } }
        internal static string CaptionIdentifyObject { get { return GetText("CaptionIdentifyObject"); } }
        internal static string CaptionPan { get { return GetText("CaptionPan"); } }
        internal static string CaptionPrint { get { return GetText("CaptionPrint"); } }
        internal static string CaptionRunCurrentStep { get { return GetText("CaptionRunCurrentStep"); } }
        internal static string CaptionSaveWorkflow { get { return GetText("CaptionSaveWorkflow"); } }
        internal static string CaptionSelect { get { return GetText("CaptionSelect"); } }
        internal static string CaptionSetFillColor { get { return GetText("CaptionSetFillColor"); } }
        internal static string CaptionSetLineColor { get { return GetText("CaptionSetLineColor"); } }
        internal static string CaptionSetTextColor { get { return GetText("CaptionSetTextColor"); } }
        internal static string CaptionStartCurrentStep { get { return GetText("CaptionStartCurrentStep"); } }
        internal static string CaptionText { get { return GetText("CaptionText"); } }
        internal static string CaptionValidateWorkflow { get { return GetText("CaptionValidateWorkflow"); } }
        internal static string CaptionZoomIn { get { return GetText("CaptionZoomIn"); } }
        internal static string CaptionZoomToCurrentStep { get { return GetText("CaptionZoomToCurrentStep"); } }
        internal static Bitmap ChangeAssignment16 { get { return GetBitmap("ChangeAssignment16"); } }
        internal static string ChooseNextStep { get { return GetText("ChooseNextStep"); } }
        internal static Bitmap Clear_Selected_Features { get { return GetBitmap("Clear_Selected_Features"); } }
        internal static Bitmap ClearSelection16 { get { return GetBitmap("ClearSelection16"); } }
        internal static string ClearWorkflow { get { return GetText("ClearWorkflow"); } }
        internal static string Close { get { return GetText("Close"); } }
        internal static Bitmap ColorPickerFillBitmap { get { return GetBitmap("ColorPickerFillBitmap"); } }
        internal static Bitmap ColorPickerLineBitmap { get { return GetBitmap("ColorPickerLineBitmap"); } }
        internal static Bitmap ColorPickerTextBitmap { get { return GetBitmap("ColorPickerTextBitmap"); } }
        internal static string CommitEmptyWorkflow { get { return GetText("CommitEmptyWorkflow"); } }
        internal static string ConfirmCheckProceduralStep { get { return GetText("ConfirmCheckProceduralStep"); } }
        internal static string ConfirmCheckProceduralStepCaption { get { return GetText("ConfirmCheckProceduralStepCaption"); } }
        internal static string ConfirmClear { get { return GetText("ConfirmClear"); } }
        internal static Bitmap ContinuousZoom16 { get { return GetBitmap("ContinuousZoom16"); } }
        internal static string Default { get { return GetText("Default"); } }
        internal static string DefaultWorkflowCaption { get { return GetText("DefaultWorkflowCaption"); } }
        internal static string DefaultWorkflowTitle { get { return GetText("DefaultWorkflowTitle"); } }
        internal static string Delete { get { return GetText("Delete"); } }
        internal static string DeleteObjects { get { return GetText("DeleteObjects"); } }
        internal static string DepMessage { get { return GetText("DepMessage"); } }
        internal static Bitmap DistributeHorizontalBitmap { get { return GetBitmap("DistributeHorizontalBitmap"); } }
        internal static Bitmap DistributeVerticalBitmap { get { return GetBitmap("DistributeVerticalBitmap"); } }
        internal static string EnterFilter { get { return GetText("EnterFilter"); } }
        internal static string Error { get { return GetText("Error"); } }
        internal static string ErrorClassNotFound { get { return GetText("ErrorClassNotFound"); } }
        internal static string ErrorSaveLayout { get { return GetText("ErrorSaveLayout"); } }
        internal static Bitmap ExecuteStep16 { get { return GetBitmap("ExecuteStep16"); } }
        internal static Bitmap FixedZoomIn16 { get { return GetBitmap("FixedZoomIn16"); } }
        internal static Bitmap FixedZoomOut16 { get { return GetBitmap("FixedZoomOut16"); } }
        internal static Bitmap GenericPrint16 { get { return GetBitmap("GenericPrint16"); } }
        internal static Bitmap Identify16 { get { return GetBitmap("Identify16"); } }
        internal static string IncorrectWorkflow { get { return GetText("IncorrectWorkflow"); } }
        internal static string InputError { get { return GetText("InputError"); } }
        internal static string InsufficientPrivilege { get { return GetText("InsufficientPrivilege"); } }
        internal static string InvalidWorkflow { get { return GetText("InvalidWorkflow"); } }
        internal static string JobClosed { get { return GetText("JobClosed"); } }
        internal static string JobWorkflowUpdated { get { return GetText("JobWorkflowUpdated"); } }
        internal static Bitmap MarkAsComplete16 { get { return GetBitmap("MarkAsComplete16"); } }
        internal static Bitmap MarkAsStarted16 { get { return GetBitmap("MarkAsStarted16"); } }
        internal static string MissingStepType { get { return GetText("MissingStepType"); } }
        internal static string NotDesktopStep { get { return GetText("NotDesktopStep"); } }
        internal static string Or { get { return GetText("Or"); } }
        internal static Bitmap Pan16 { get { return GetBitmap("Pan16"); } }
        internal static Bitmap PercentComplete16 { get { return GetBitmap("PercentComplete16"); } }
        internal static string PercentCompleteExpectsDouble { get { return GetText("PercentCompleteExpectsDouble"); } }
        internal static string PromptSave { get { return GetText("PromptSave"); } }
        internal static string Properties { get { return GetText("Properties"); } }
        internal static string QuestionReponseLog { get { return GetText("QuestionReponseLog"); } }
        internal static string SaveWorkflow { get { return GetText("SaveWorkflow"); } }
        internal static Bitmap SaveWorkflowBitmap { get { return GetBitmap("SaveWorkflowBitmap"); } }
        internal static Bitmap SelectionPointer16 { get { return GetBitmap("SelectionPointer16"); } }
        internal static string SelectOneOnly { get { return GetText("SelectOneOnly"); } }
        internal static string SelectOneStep { get { return GetText("SelectOneStep"); } }
        internal static string StatusWorking { get { return GetText("StatusWorking"); } }
        internal static string StepAssignedToGroup { get { return GetText("StepAssignedToGroup"); } }
        internal static string StepDependOnJob { get { return GetText("StepDependOnJob"); } }
        internal static string StepDependOnStep { get { return GetText("StepDependOnStep"); } }
        internal static string StepExecError { get { return GetText("StepExecError"); } }
        internal static string StepExecutionComplete { get { return GetText("StepExecutionComplete"); } }
        internal static string StepExecutionReturnFailure { get { return GetText("StepExecutionReturnFailure"); } }
        internal static string StepExecutionReturnSuccess { get { return GetText("StepExecutionReturnSuccess"); } }
        internal static string StepExecutionStart { get { return GetText("StepExecutionStart"); } }
        internal static string StepNotCurrent { get { return GetText("StepNotCurrent"); } }
        internal static string StepNotSkip { get { return GetText("StepNotSkip"); } }
        internal static string StepNotYours { get { return GetText("StepNotYours"); } }
        internal static string SuccessfullyValidated { get { return GetText("SuccessfullyValidated"); } }
        internal static Bitmap TextBitmap { get { return GetBitmap("TextBitmap"); } }
        internal static string TooFewSteps { get { return GetText("TooFewSteps"); } }
        internal static string ValidWorkflow { get { return GetText("ValidWorkflow"); } }
        internal static Bitmap workflow { get { return GetBitmap("workflow"); } }
        internal static Bitmap WorkflowCommitBitmap { get { return GetBitmap("WorkflowCommitBitmap"); } }
        internal static string WorkflowCompleted { get { return GetText("WorkflowCompleted"); } }
        internal static Bitmap WorkflowDeleteBitmap { get { return GetBitmap("WorkflowDeleteBitmap"); } }
        internal static string WorkflowErrorFloatingSteps { get { return GetText("WorkflowErrorFloatingSteps"); } }
        internal static string WorkflowErrorLoopsToSelf { get { return GetText("WorkflowErrorLoopsToSelf"); } }
        internal static string WorkflowErrorMultipleEndSteps { get { return GetText("WorkflowErrorMultipleEndSteps"); } }
        internal static string WorkflowErrorMultipleStart { get { return GetText("WorkflowErrorMultipleStart"); } }
        internal static string WorkflowErrorNoExitStep { get { return GetText("WorkflowErrorNoExitStep"); } }
        internal static string WorkflowErrorNoStartStep { get { return GetText("WorkflowErrorNoStartStep"); } }
        internal static string WorkflowPanelCheckError { get { return GetText("WorkflowPanelCheckError"); } }
        internal static string WorkflowPanelCompareError { get { return GetText("WorkflowPanelCompareError"); } }
        internal static string WorkflowPanelInitializeError { get { return GetText("WorkflowPanelInitializeError"); } }
        internal static string WorkflowPanelRepairError { get { return GetText("WorkflowPanelRepairError"); } }
        internal static string WorkflowPanelSetAsCurrentError { get { return GetText("WorkflowPanelSetAsCurrentError"); } }
        internal static Bitmap WorkflowPathBitmap { get { return GetBitmap("WorkflowPathBitmap"); } }
        internal static Bitmap WorkflowValidateBitmap { get { return GetBitmap("WorkflowValidateBitmap"); } }
        internal static Bitmap ZoomIn16 { get { return GetBitmap("ZoomIn16"); } }
        internal static Bitmap ZoomOut16 { get { return GetBitmap("ZoomOut16"); } }
        internal static Bitmap ZoomToFullExtentA16 { get { return GetBitmap("ZoomToFullExtentA16"); } }
        internal static Bitmap ZoomToFullExtentB16 { get { return GetBitmap("ZoomToFullExtentB16"); } }
        internal static Bitmap Zoomtoworkflow { get { return GetBitmap("Zoomtoworkflow"); } }
    }
}
