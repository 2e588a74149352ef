/*
 * A dialog that checks the component's links before a run, hands the run to a background worker
 * and leaves all document changes to the UI thread. Start checks the variables, objectives, preset
 * and log name, copies the controls into OptLoop's static fields, then starts the worker.
 * ProgressChanged with 0 sets the variables and returns GrasshopperStatus to RequestProcessed;
 * with 100 it updates the status line. Completion clears the worker and restores the controls,
 * then either closes a window whose closing was put off or lists the component's Points, with
 * Pareto analysis for several objectives. The preset list is rebuilt only when the objectives
 * switch between one and several.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Opossum2_0_Proto_A.Solvers;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// The optimization window of an OptComponent: the solver preset, minimize or maximize, the
    /// stop conditions, several runs, the benchmark log and the expert settings. Start copies the
    /// controls into OptLoop's static settings and runs OptLoop.RunOptimizationLoopMultiple on a
    /// BackgroundWorker; the worker asks this window, through ProgressChanged, to set the variables
    /// and recompute the document, and waits on GrasshopperStatus until that is done. When the run
    /// ends, the component's Points are listed in the results list.
    /// </summary>
    public class OptimizationWindow : Form
    {
        #region Enums

        /// <summary>
        /// State of the request the worker thread sends for one evaluation: RequestSent while the
        /// UI thread still has to set the variables and recompute, RequestProcessed once it has.
        /// </summary>
        public enum GrasshopperStates
        {
            /// <summary>
            /// This window never sets RequestSent itself; it only resets the state to
            /// RequestProcessed.
            /// </summary>
            RequestSent,
            RequestProcessed
        }

        #endregion


        #region Constructors

        public OptimizationWindow(OptComponent component)
        {
            // The controls must exist before the radio buttons and the preset list below are set.
            InitializeComponent();
            _component = component;

            // A component read from a file shows the direction its results were optimized in.
            radioButton_maximize.Checked = _component.optimizationType == OptimizationType.Maximize;
            // Keeps exactly one of the pair checked, whichever way the first assignment went.
            radioButton_minimize.Checked = !radioButton_maximize.Checked;

            // The objectives are counted with a separate GrasshopperInOut, so the window can open
            // before anything is linked; UpdateEnabledStates then matches the number boxes to the
            // designer's check box defaults.
            RefreshPresets(IsMultiObjectiveLinked());
            UpdateEnabledStates();
        }

        #endregion


        #region Public Fields

        /// <summary>
        /// Polled by OptLoop.RecalculateObjectives from the worker thread in a tight loop, so it is
        /// volatile: the UI thread's write of RequestProcessed must be seen there.
        /// </summary>
        public volatile GrasshopperStates GrasshopperStatus = GrasshopperStates.RequestProcessed;

        /// <summary>
        /// One entry per point of the last multi-objective result listed, with its Pareto rank and
        /// hypervolume contribution; empty for a single objective or when the analysis failed.
        /// </summary>
        public List<MOOresult> MOOresults { get; } = new List<MOOresult>();

        #endregion


        #region Methods

        /// <summary>
        /// Lists the results the component already holds, e.g. read with the document.
        /// </summary>
        private void OptimizationWindow_Load(object sender, EventArgs e)
        {
            Debug.WriteLine("OptimizationWindow Load");
            // A new component has no Points, and then the list stays empty.
            if (_component.Points != null && _component.Points.Any())
            {
                // The first point's objective count decides the layout: a point with values [3.2,
                // 7.1] gives f1 and f2 columns and the Pareto analysis.
                var isMultiObjective = _component.Points.First().Value.Count > 1;
                FillResults(isMultiObjective, _component.optimizationType == OptimizationType.Maximize);
            }
        }

        /// <summary>
        /// The linked objectives may have changed while the window was in the background, so the
        /// preset list follows their count whenever the window comes back to the front.
        /// </summary>
        private void OptimizationWindow_Activated(object sender, EventArgs e)
        {
            // The preset controls are disabled during a run, so the list is not rebuilt then.
            if (IsRunning) return;
            RefreshPresets(IsMultiObjectiveLinked());
        }

        /// <summary>
        /// Closing during a run cancels the run; the window stays until the worker has finished,
        /// since the worker waits on this window's GrasshopperStatus, and then closes itself.
        /// </summary>
        private void OptimizationWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When no run is going, the window closes normally.
            if (!IsRunning) return;

            Debug.WriteLine("OptimizationWindow FormClosing during a run: cancelling");
            // Makes worker_RunWorkerCompleted close the window instead of listing results.
            _closeWhenFinished = true;
            _worker.CancelAsync();
            // Cancellation is asynchronous, so this text stays until RunWorkerCompleted runs.
            label_status.Text = @"Stopping…";
            e.Cancel = true;
        }

        private void comboBox_preset_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is -1 when the list is empty, for example when there is no preset for this
            // kind of objective; RefreshPresets then calls this handler directly.
            var index = comboBox_preset.SelectedIndex;
            if (index < 0)
            {
                textBox_expert.Text = "";
                toolTip_expert.SetToolTip(textBox_expert, "");
                return;
            }

            // The preset's own defaults replace whatever the text box held before.
            textBox_expert.Text = SolverList.GetDefaultExpertSettingsByIndex(_presetsMultiObjective, index);
            // The lookup needs the kind of list as well as the index, because the combo box holds
            // either the single-objective or the multi-objective list.
            toolTip_expert.SetToolTip(textBox_expert, SolverList.GetExpertSettingsTooltipByIndex(_presetsMultiObjective, index));
            Debug.WriteLine($"OptimizationWindow preset {index} {comboBox_preset.SelectedItem}");
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // All the check boxes share this handler, so one call updates every enabled state.
            UpdateEnabledStates();
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            // Keeps a second worker from starting while one is busy, which would replace _worker
            // and OptLoop's static settings in the middle of a run.
            if (IsRunning) return;
            Debug.WriteLine("OptimizationWindow Start");

            // SetupGhIO shows its own message when the variables, objectives or simulators fail.
            _component.SetupGhIO();
            // GhInOut may still be null, or have no variables or objectives, after a failed setup.
            var ghInOut = _component.GhInOut;
            if (ghInOut == null || ghInOut.VariableN <= 0 || ghInOut.ObjectiveN <= 0)
            {
                Debug.WriteLine("OptimizationWindow Start: no variables or no objectives, not started");
                return;
            }

            // The objective count may have changed since the window was activated, so the list is
            // rebuilt from the new GhInOut before its selection is read.
            RefreshPresets(ghInOut.IsMultiObjective);
            // -1 here means SolverList offered no preset for this kind of objective.
            if (comboBox_preset.SelectedIndex < 0)
            {
                ErrorMessage.ShowError("There is no solver preset for " + (ghInOut.IsMultiObjective ? "several objectives." : "a single objective."), true);
                return;
            }

            if (checkBox_log.Checked)
            {
                if (string.IsNullOrWhiteSpace(textBox_log.Text))
                {
                    ErrorMessage.ShowError("Enter a name for the benchmark log.", true);
                    return;
                }
                // FileFolder is null for a document that was never saved.
                if (ghInOut.FileFolder == null)
                {
                    ErrorMessage.ShowError("The benchmark log is written next to the document. Save the document first.", true);
                    return;
                }
            }

            // Comes after every check, so a refused start leaves OptLoop's settings and the
            // component's optimizationType as they were.
            CopySettingsToOptLoop(ghInOut.IsMultiObjective);

            // A new worker for each run; worker_RunWorkerCompleted disposes it and sets _worker to
            // null, which is what makes IsRunning false.
            _worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            // DoWork receives the component as e.Argument, passed in by RunWorkerAsync below.
            _worker.DoWork += OptLoop.RunOptimizationLoopMultiple;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            // Reset before the worker starts, so the first poll sees no state left from an earlier
            // run.
            GrasshopperStatus = GrasshopperStates.RequestProcessed;
            _closeWhenFinished = false;
            SetRunning(true);
            label_status.Text = @"Running…";
            _worker.RunWorkerAsync(_component);
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // Stop only asks for cancellation; the worker ends when it next checks, and
            // RunWorkerCompleted restores the controls.
            if (!IsRunning) return;
            Debug.WriteLine("OptimizationWindow Stop");
            _worker.CancelAsync();
            label_status.Text = @"Stopping…";
        }

        /// <summary>
        /// Runs on the UI thread. 0 carries the parameters of the next evaluation: the variables are
        /// set and the document recomputed, and the waiting worker is released even if that fails.
        /// 100 carries the best values so far.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressChanged runs on the UI thread, and the document is changed from here.
            if (e.ProgressPercentage == 0)
            {
                Exception failure = null;
                try
                {
                    // Any other UserState is only logged; the worker is still released below.
                    if (e.UserState is IList<decimal> parameters)
                        _component.GhInOut.NewSolution(parameters);
                    else
                        Debug.WriteLine("OptimizationWindow ProgressChanged 0 without parameters");
                }
                catch (Exception ex)
                {
                    // Asks the worker to cancel, so once it is released it stops instead of going
                    // on with this failed evaluation.
                    failure = ex;
                    ((BackgroundWorker)sender).CancelAsync();
                }
                finally
                {
                    // Runs even when the update throws, because the worker keeps polling until it
                    // sees this value.
                    GrasshopperStatus = GrasshopperStates.RequestProcessed;
                }

                // The modal error box comes after the release, so the worker is not held while it
                // is open.
                if (failure != null)
                    ErrorMessage.ShowError("Setting the variables and recomputing the document failed; the optimization stops." +
                        Environment.NewLine + failure.Message, true);
            }
            else if (e.ProgressPercentage == 100)
            {
                // A report of 100 queued before the form was disposed can still arrive afterwards.
                if (!IsDisposed)
                    ShowProgress(e.UserState as IList<double>);
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Debug.WriteLine("OptimizationWindow run completed" + (e.Error != null ? " with error " + e.Error : ""));
            _worker.Dispose();
            // With _worker null, IsRunning is false, so the Close below passes FormClosing without
            // being cancelled again.
            _worker = null;
            // Resets the handshake in case the worker ended between a request and its processing.
            GrasshopperStatus = GrasshopperStates.RequestProcessed;

            // A disposed window has no controls left to update.
            if (IsDisposed) return;

            SetRunning(false);
            // Reads OptProgress directly, since no progress report comes with completion.
            ShowProgress(OptProgress._bestValues);

            if (_closeWhenFinished)
            {
                Close();
                return;
            }

            if (e.Error != null)
                ErrorMessage.ShowError("The optimization failed: " + e.Error.Message, true);

            // The run's direction, OptLoop.BolMaximize, is passed to the Pareto analysis.
            FillResults(_component.GhInOut != null && _component.GhInOut.IsMultiObjective, OptLoop.BolMaximize);

            // The results box is skipped after an error, which already showed its own message.
            if (e.Error == null)
                OptLoop.ShowResultsMessageBox();
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// _worker is null before the first start, so both checks are needed.
        /// </summary>
        private bool IsRunning => _worker != null && _worker.IsBusy;

        /// <summary>
        /// Counts the numbers the linked objectives hold without touching the component's GhInOut
        /// and without the messages SetupGhIO shows when nothing is linked yet.
        /// </summary>
        private bool IsMultiObjectiveLinked()
        {
            var ghInOut = new GrasshopperInOut(_component);
            // The false returned when no objectives are linked is ignored; IsMultiObjective is
            // then false and the single-objective presets are shown.
            ghInOut.SetOutput();
            return ghInOut.IsMultiObjective;
        }

        /// <summary>
        /// Fills the preset list for a single or several objectives. The list and its selection are
        /// kept when the kind of objective has not changed.
        /// </summary>
        private void RefreshPresets(bool isMultiObjective)
        {
            // Going from two objectives to one rebuilds the list and selects the first preset;
            // staying at two keeps the user's choice and expert text.
            if (comboBox_preset.Items.Count > 0 && _presetsMultiObjective == isMultiObjective)
                return;

            Debug.WriteLine($"OptimizationWindow RefreshPresets IsMultiObjective {isMultiObjective}");
            // Set before the list changes, because setting SelectedIndex below raises
            // SelectedIndexChanged, which reads this field.
            _presetsMultiObjective = isMultiObjective;
            comboBox_preset.BeginUpdate();
            comboBox_preset.Items.Clear();
            foreach (var name in SolverList.GetPresetNames(isMultiObjective))
                comboBox_preset.Items.Add(name);
            comboBox_preset.EndUpdate();

            // With no items the handler is called directly, to clear the expert text and its
            // tooltip.
            if (comboBox_preset.Items.Count > 0)
                comboBox_preset.SelectedIndex = 0;
            else
                comboBox_preset_SelectedIndexChanged(comboBox_preset, EventArgs.Empty);
        }

        /// <summary>
        /// Copies the controls into OptLoop's static settings; RBFOpt changes some of them during a
        /// run, so this is done before every start.
        /// </summary>
        private void CopySettingsToOptLoop(bool isMultiObjective)
        {
            OptLoop.PresetIndex = comboBox_preset.SelectedIndex;

            OptLoop.BolMaximize = radioButton_maximize.Checked;
            // The component keeps the direction, which the constructor reads when the window is
            // opened again.
            _component.optimizationType = OptLoop.BolMaximize ? OptimizationType.Maximize : OptimizationType.Minimize;

            OptLoop.BolMaxIter = checkBox_maxIter.Checked;
            OptLoop.MaxIter = (int)numericUpDown_maxIter.Value;
            // RBFOpt stops at MaxIterMax when the expert settings are off; without an iteration
            // limit that is the largest number the box allows.
            OptLoop.MaxIterMax = OptLoop.BolMaxIter ? OptLoop.MaxIter : (int)numericUpDown_maxIter.Maximum;

            OptLoop.BolMaxIterNoProgress = checkBox_maxIterNoProgress.Checked;
            OptLoop.MaxIterNoProgress = (int)numericUpDown_maxIterNoProgress.Value;

            OptLoop.BolMaxDuration = checkBox_maxDuration.Checked;
            OptLoop.MaxDuration = (double)numericUpDown_maxDuration.Value;

            OptLoop.BolTargetObjVal = checkBox_targetObjVal.Checked;
            OptLoop.TargetObjVal = (double)numericUpDown_targetObjVal.Value;

            // The loop runs while its finished runs are fewer than Runs, so one run without runs.
            OptLoop.BolRuns = checkBox_runs.Checked;
            OptLoop.Runs = OptLoop.BolRuns ? (int)numericUpDown_runs.Value : 1;

            OptLoop.BolLog = checkBox_log.Checked;
            // Trimmed, to match the whitespace check done in Start.
            OptLoop.LogName = textBox_log.Text.Trim();

            // The solvers always pass ExpertSettings on, and RBFOpt reads max_iterations from it,
            // so it holds the preset's defaults unless the user's own text is in use.
            OptLoop.BolUseExpertSettings = checkBox_expert.Checked;
            OptLoop.ExpertSettings = OptLoop.BolUseExpertSettings
                ? textBox_expert.Text
                : SolverList.GetDefaultExpertSettingsByIndex(isMultiObjective, OptLoop.PresetIndex);

            Debug.WriteLine($"OptimizationWindow settings: preset {OptLoop.PresetIndex} maximize {OptLoop.BolMaximize} " +
                $"maxIter {OptLoop.BolMaxIter} {OptLoop.MaxIter} (max {OptLoop.MaxIterMax}) " +
                $"noProgress {OptLoop.BolMaxIterNoProgress} {OptLoop.MaxIterNoProgress} " +
                $"duration {OptLoop.BolMaxDuration} {OptLoop.MaxDuration} target {OptLoop.BolTargetObjVal} {OptLoop.TargetObjVal} " +
                $"runs {OptLoop.BolRuns} {OptLoop.Runs} log {OptLoop.BolLog} {OptLoop.LogName} " +
                $"expert {OptLoop.BolUseExpertSettings} {OptLoop.ExpertSettings}");
        }

        /// <summary>
        /// Each number box is editable only while its check box is checked, and the expert
        /// settings text only while they are used.
        /// </summary>
        private void UpdateEnabledStates()
        {
            numericUpDown_maxIter.Enabled = checkBox_maxIter.Checked;
            numericUpDown_maxIterNoProgress.Enabled = checkBox_maxIterNoProgress.Checked;
            numericUpDown_maxDuration.Enabled = checkBox_maxDuration.Checked;
            numericUpDown_targetObjVal.Enabled = checkBox_targetObjVal.Checked;
            numericUpDown_runs.Enabled = checkBox_runs.Checked;
            textBox_log.Enabled = checkBox_log.Checked;
            textBox_expert.Enabled = checkBox_expert.Checked;
        }

        private void SetRunning(bool running)
        {
            button_start.Enabled = !running;
            button_stop.Enabled = running;
            comboBox_preset.Enabled = !running;
            radioButton_minimize.Enabled = !running;
            radioButton_maximize.Enabled = !running;
            // Disabling a group box disables every control in it, so the stop conditions, runs,
            // log and expert text cannot change during a run.
            groupBox_stop.Enabled = !running;
            groupBox_runs.Enabled = !running;
            groupBox_expert.Enabled = !running;
        }

        /// <summary>
        /// Shows the number of evaluations and the last of the best values.
        /// </summary>
        private void ShowProgress(IList<double> bestValues)
        {
            // Shown as "-" while there are no best values yet.
            var best = "-";
            try
            {
                // The list is OptProgress's own, which the worker may clear for its next run.
                var count = bestValues?.Count ?? 0;
                // The last entry is shown: [12.0, 9.5, 8.1] shows 8.1.
                if (count > 0)
                    best = bestValues[count - 1].ToString(CultureInfo.InvariantCulture);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Debug.WriteLine("OptimizationWindow ShowProgress best values changed while read " + ex.Message);
            }
            label_status.Text = $"Evaluations: {OptProgress._iterations}   Best value: {best}";
        }

        /// <summary>
        /// Lists the component's points: parameters and objective for a single objective; for
        /// several objectives also the Pareto rank and hypervolume contribution of each point,
        /// which are kept in MOOresults.
        /// </summary>
        private void FillResults(bool isMultiObjective, bool maximize)
        {
            // Cleared first, so a single-objective listing or a failed analysis leaves it empty.
            MOOresults.Clear();
            listView_results.BeginUpdate();
            try
            {
                listView_results.Items.Clear();
                listView_results.Columns.Clear();

                var points = _component.Points?.ToList();
                // Returning here still runs EndUpdate, leaving the list without columns or rows.
                if (points == null || points.Count == 0) return;

                // Column counts come from the longest point: points with 3 and 2 parameters give
                // columns x1 to x3, and the shorter row has fewer cells.
                var parameterN = points.Max(p => p.Key?.Count ?? 0);
                var objectiveN = points.Max(p => p.Value?.Count ?? 0);

                List<int> ranks = null;
                List<double> volumes = null;
                if (isMultiObjective)
                {
                    var analysis = new OptResultAnalysis();
                    // A GrasshopperInOut is built only for its ComponentFolder when the component
                    // has none, as for results read with the document.
                    var componentFolder = (_component.GhInOut ?? new GrasshopperInOut(_component)).ComponentFolder;
                    var analysed = false;
                    // An exception counts as a failed analysis, so the points are still listed.
                    try
                    {
                        analysed = analysis.GetMOOResultAnalysisResults(points, maximize, componentFolder);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("OptimizationWindow FillResults analysis threw " + ex);
                    }

                    if (analysed)
                    {
                        // One rank and one volume per point, in the order the points were passed.
                        ranks = analysis.Ranks.ToList();
                        volumes = analysis.Volumes.ToList();
                    }
                    else
                        ErrorMessage.ShowError("The Pareto ranks and hypervolume contributions of the results could not be computed. " +
                            "The results are listed without them.", true);
                }

                listView_results.Columns.Add("#", 40);
                for (int i = 0; i < parameterN; i++)
                    listView_results.Columns.Add("x" + (i + 1), 70);
                if (isMultiObjective)
                    for (int i = 0; i < objectiveN; i++)
                        listView_results.Columns.Add("f" + (i + 1), 70);
                else
                    listView_results.Columns.Add("Objective", 90);
                if (ranks != null)
                {
                    listView_results.Columns.Add("Pareto rank", 75);
                    listView_results.Columns.Add("Hypervolume contribution", 150);
                }

                for (int p = 0; p < points.Count; p++)
                {
                    // A null parameter or objective list gives an empty set of cells instead of an
                    // exception.
                    var parameters = (points[p].Key ?? new List<decimal>()).ToArray();
                    var objectives = (points[p].Value ?? new List<double>()).ToArray();

                    var cells = new List<string> { (p + 1).ToString(CultureInfo.InvariantCulture) };
                    cells.AddRange(parameters.Select(x => x.ToString(CultureInfo.InvariantCulture)));
                    // For a single objective only the first value is shown, in the Objective
                    // column.
                    if (isMultiObjective)
                        cells.AddRange(objectives.Select(o => o.ToString(CultureInfo.InvariantCulture)));
                    else
                        cells.Add(objectives.Length > 0 ? objectives[0].ToString(CultureInfo.InvariantCulture) : "");

                    if (ranks != null)
                    {
                        // MOOresults holds the same arrays the row shows, in point order.
                        MOOresults.Add(new MOOresult(parameters, objectives, ranks[p], volumes[p]));
                        cells.Add(ranks[p].ToString(CultureInfo.InvariantCulture));
                        cells.Add(volumes[p].ToString(CultureInfo.InvariantCulture));
                    }

                    listView_results.Items.Add(new ListViewItem(cells.ToArray()));
                }
                Debug.WriteLine($"OptimizationWindow FillResults {points.Count} points, {MOOresults.Count} MOO results");
            }
            finally
            {
                // Runs even after the early return, so the list view is always redrawn.
                listView_results.EndUpdate();
            }
        }

        #endregion


        #region Private Fields

        private readonly OptComponent _component;
        /// <summary>
        /// Null before the first start and after each run has completed.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Which list the combo box holds; it only means something once the box has items.
        /// </summary>
        private bool _presetsMultiObjective;
        private bool _closeWhenFinished;

        private Label label_preset;
        private GroupBox groupBox_stop;
        private NumericUpDown numericUpDown_maxIterNoProgress;
        private NumericUpDown numericUpDown_maxDuration;
        private NumericUpDown numericUpDown_targetObjVal;
        private CheckBox checkBox_maxIterNoProgress;
        private CheckBox checkBox_maxDuration;
        private CheckBox checkBox_targetObjVal;
        private GroupBox groupBox_runs;
        private GroupBox groupBox_expert;
        private CheckBox checkBox_expert;
        private TextBox textBox_expert;
        private ToolTip toolTip_expert;

        private IContainer components = null;

        #endregion


        #region Internal Fields

        // The controls a test drives.
        internal ComboBox comboBox_preset;
        internal RadioButton radioButton_minimize;
        internal RadioButton radioButton_maximize;
        internal CheckBox checkBox_maxIter;
        internal NumericUpDown numericUpDown_maxIter;
        internal CheckBox checkBox_runs;
        internal NumericUpDown numericUpDown_runs;
        internal CheckBox checkBox_log;
        internal TextBox textBox_log;
        internal Button button_start;
        internal Button button_stop;
        internal Label label_status;
        internal ListView listView_results;

        #endregion


        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip, which is disposed with the form.
            if (disposing && null != components)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Private Methods

        /// <summary>
        /// Designer layout. Its defaults are what a new window starts with before the constructor
        /// sets the direction: 100 iterations checked, 50 without improvement, 600 seconds, 2 runs,
        /// the log name "benchmark" and Minimize checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_preset = new System.Windows.Forms.Label();
            this.comboBox_preset = new System.Windows.Forms.ComboBox();
            this.radioButton_minimize = new System.Windows.Forms.RadioButton();
            this.radioButton_maximize = new System.Windows.Forms.RadioButton();
            this.groupBox_stop = new System.Windows.Forms.GroupBox();
            this.checkBox_maxIter = new System.Windows.Forms.CheckBox();
            this.numericUpDown_maxIter = new System.Windows.Forms.NumericUpDown();
            this.checkBox_maxIterNoProgress = new System.Windows.Forms.CheckBox();
            this.numericUpDown_maxIterNoProgress = new System.Windows.Forms.NumericUpDown();
            this.checkBox_maxDuration = new System.Windows.Forms.CheckBox();
            this.numericUpDown_maxDuration = new System.Windows.Forms.NumericUpDown();
            this.checkBox_targetObjVal = new System.Windows.Forms.CheckBox();
            this.numericUpDown_targetObjVal = new System.Windows.Forms.NumericUpDown();
            this.groupBox_runs = new System.Windows.Forms.GroupBox();
            this.checkBox_runs = new System.Windows.Forms.CheckBox();
            this.numericUpDown_runs = new System.Windows.Forms.NumericUpDown();
            this.checkBox_log = new System.Windows.Forms.CheckBox();
            this.textBox_log = new System.Windows.Forms.TextBox();
            this.groupBox_expert = new System.Windows.Forms.GroupBox();
            this.checkBox_expert = new System.Windows.Forms.CheckBox();
            this.textBox_expert = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.label_status = new System.Windows.Forms.Label();
            this.listView_results = new System.Windows.Forms.ListView();
            this.toolTip_expert = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_stop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_maxIter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_maxIterNoProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_maxDuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_targetObjVal)).BeginInit();
            this.groupBox_runs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_runs)).BeginInit();
            this.groupBox_expert.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_preset
            // 
            this.label_preset.AutoSize = true;
            this.label_preset.Location = new System.Drawing.Point(12, 15);
            this.label_preset.Name = "label_preset";
            this.label_preset.Size = new System.Drawing.Size(68, 13);
            this.label_preset.TabIndex = 0;
            this.label_preset.Text = "Solver preset";
            // 
            // comboBox_preset
            // 
            this.comboBox_preset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_preset.FormattingEnabled = true;
            this.comboBox_preset.Location = new System.Drawing.Point(110, 12);
            this.comboBox_preset.Name = "comboBox_preset";
            this.comboBox_preset.Size = new System.Drawing.Size(300, 21);
            this.comboBox_preset.TabIndex = 1;
            this.comboBox_preset.SelectedIndexChanged += new System.EventHandler(this.comboBox_preset_SelectedIndexChanged);
            // 
            // radioButton_minimize
            // 
            this.radioButton_minimize.AutoSize = true;
            this.radioButton_minimize.Checked = true;
            this.radioButton_minimize.Location = new System.Drawing.Point(110, 43);
            this.radioButton_minimize.Name = "radioButton_minimize";
            this.radioButton_minimize.Size = new System.Drawing.Size(65, 17);
            this.radioButton_minimize.TabIndex = 2;
            this.radioButton_minimize.TabStop = true;
            this.radioButton_minimize.Text = "Minimize";
            this.radioButton_minimize.UseVisualStyleBackColor = true;
            // 
            // radioButton_maximize
            // 
            this.radioButton_maximize.AutoSize = true;
            this.radioButton_maximize.Location = new System.Drawing.Point(200, 43);
            this.radioButton_maximize.Name = "radioButton_maximize";
            this.radioButton_maximize.Size = new System.Drawing.Size(68, 17);
            this.radioButton_maximize.TabIndex = 3;
            this.radioButton_maximize.Text = "Maximize";
            this.radioButton_maximize.UseVisualStyleBackColor = true;
            // 
            // groupBox_stop
            // 
            this.groupBox_stop.Controls.Add(this.checkBox_maxIter);
            this.groupBox_stop.Controls.Add(this.numericUpDown_maxIter);
            this.groupBox_stop.Controls.Add(this.checkBox_maxIterNoProgress);
            this.groupBox_stop.Controls.Add(this.numericUpDown_maxIterNoProgress);
            this.groupBox_stop.Controls.Add(this.checkBox_maxDuration);
            this.groupBox_stop.Controls.Add(this.numericUpDown_maxDuration);
            this.groupBox_stop.Controls.Add(this.checkBox_targetObjVal);
            this.groupBox_stop.Controls.Add(this.numericUpDown_targetObjVal);
            this.groupBox_stop.Location = new System.Drawing.Point(12, 70);
            this.groupBox_stop.Name = "groupBox_stop";
            this.groupBox_stop.Size = new System.Drawing.Size(536, 130);
            this.groupBox_stop.TabIndex = 4;
            this.groupBox_stop.TabStop = false;
            this.groupBox_stop.Text = "Stop conditions";
            // 
            // checkBox_maxIter
            // 
            this.checkBox_maxIter.AutoSize = true;
            this.checkBox_maxIter.Checked = true;
            this.checkBox_maxIter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_maxIter.Location = new System.Drawing.Point(10, 22);
            this.checkBox_maxIter.Name = "checkBox_maxIter";
            this.checkBox_maxIter.Size = new System.Drawing.Size(117, 17);
            this.checkBox_maxIter.TabIndex = 0;
            this.checkBox_maxIter.Text = "Maximum iterations";
            this.checkBox_maxIter.UseVisualStyleBackColor = true;
            this.checkBox_maxIter.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // numericUpDown_maxIter
            // 
            this.numericUpDown_maxIter.Location = new System.Drawing.Point(220, 20);
            this.numericUpDown_maxIter.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDown_maxIter.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_maxIter.Name = "numericUpDown_maxIter";
            this.numericUpDown_maxIter.Size = new System.Drawing.Size(100, 20);
            this.numericUpDown_maxIter.TabIndex = 1;
            this.numericUpDown_maxIter.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // checkBox_maxIterNoProgress
            // 
            this.checkBox_maxIterNoProgress.AutoSize = true;
            this.checkBox_maxIterNoProgress.Location = new System.Drawing.Point(10, 48);
            this.checkBox_maxIterNoProgress.Name = "checkBox_maxIterNoProgress";
            this.checkBox_maxIterNoProgress.Size = new System.Drawing.Size(170, 17);
            this.checkBox_maxIterNoProgress.TabIndex = 2;
            this.checkBox_maxIterNoProgress.Text = "Iterations without improvement";
            this.checkBox_maxIterNoProgress.UseVisualStyleBackColor = true;
            this.checkBox_maxIterNoProgress.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // numericUpDown_maxIterNoProgress
            // 
            this.numericUpDown_maxIterNoProgress.Location = new System.Drawing.Point(220, 46);
            this.numericUpDown_maxIterNoProgress.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDown_maxIterNoProgress.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_maxIterNoProgress.Name = "numericUpDown_maxIterNoProgress";
            this.numericUpDown_maxIterNoProgress.Size = new System.Drawing.Size(100, 20);
            this.numericUpDown_maxIterNoProgress.TabIndex = 3;
            this.numericUpDown_maxIterNoProgress.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // checkBox_maxDuration
            // 
            this.checkBox_maxDuration.AutoSize = true;
            this.checkBox_maxDuration.Location = new System.Drawing.Point(10, 74);
            this.checkBox_maxDuration.Name = "checkBox_maxDuration";
            this.checkBox_maxDuration.Size = new System.Drawing.Size(163, 17);
            this.checkBox_maxDuration.TabIndex = 4;
            this.checkBox_maxDuration.Text = "Maximum duration (seconds)";
            this.checkBox_maxDuration.UseVisualStyleBackColor = true;
            this.checkBox_maxDuration.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // numericUpDown_maxDuration
            // 
            this.numericUpDown_maxDuration.Location = new System.Drawing.Point(220, 72);
            this.numericUpDown_maxDuration.Maximum = new decimal(new int[] {
            604800,
            0,
            0,
            0});
            this.numericUpDown_maxDuration.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_maxDuration.Name = "numericUpDown_maxDuration";
            this.numericUpDown_maxDuration.Size = new System.Drawing.Size(100, 20);
            this.numericUpDown_maxDuration.TabIndex = 5;
            this.numericUpDown_maxDuration.Value = new decimal(new int[] {
            600,
            0,
            0,
            0});
            // 
            // checkBox_targetObjVal
            // 
            this.checkBox_targetObjVal.AutoSize = true;
            this.checkBox_targetObjVal.Location = new System.Drawing.Point(10, 100);
            this.checkBox_targetObjVal.Name = "checkBox_targetObjVal";
            this.checkBox_targetObjVal.Size = new System.Drawing.Size(132, 17);
            this.checkBox_targetObjVal.TabIndex = 6;
            this.checkBox_targetObjVal.Text = "Target objective value";
            this.checkBox_targetObjVal.UseVisualStyleBackColor = true;
            this.checkBox_targetObjVal.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // numericUpDown_targetObjVal
            // 
            this.numericUpDown_targetObjVal.DecimalPlaces = 3;
            this.numericUpDown_targetObjVal.Location = new System.Drawing.Point(220, 98);
            this.numericUpDown_targetObjVal.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.numericUpDown_targetObjVal.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.numericUpDown_targetObjVal.Name = "numericUpDown_targetObjVal";
            this.numericUpDown_targetObjVal.Size = new System.Drawing.Size(100, 20);
            this.numericUpDown_targetObjVal.TabIndex = 7;
            // 
            // groupBox_runs
            // 
            this.groupBox_runs.Controls.Add(this.checkBox_runs);
            this.groupBox_runs.Controls.Add(this.numericUpDown_runs);
            this.groupBox_runs.Controls.Add(this.checkBox_log);
            this.groupBox_runs.Controls.Add(this.textBox_log);
            this.groupBox_runs.Location = new System.Drawing.Point(12, 206);
            this.groupBox_runs.Name = "groupBox_runs";
            this.groupBox_runs.Size = new System.Drawing.Size(536, 78);
            this.groupBox_runs.TabIndex = 5;
            this.groupBox_runs.TabStop = false;
            this.groupBox_runs.Text = "Runs and benchmark log";
            // 
            // checkBox_runs
            // 
            this.checkBox_runs.AutoSize = true;
            this.checkBox_runs.Location = new System.Drawing.Point(10, 22);
            this.checkBox_runs.Name = "checkBox_runs";
            this.checkBox_runs.Size = new System.Drawing.Size(96, 17);
            this.checkBox_runs.TabIndex = 0;
            this.checkBox_runs.Text = "Number of runs";
            this.checkBox_runs.UseVisualStyleBackColor = true;
            this.checkBox_runs.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // numericUpDown_runs
            // 
            this.numericUpDown_runs.Location = new System.Drawing.Point(220, 20);
            this.numericUpDown_runs.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDown_runs.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_runs.Name = "numericUpDown_runs";
            this.numericUpDown_runs.Size = new System.Drawing.Size(100, 20);
            this.numericUpDown_runs.TabIndex = 1;
            this.numericUpDown_runs.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // checkBox_log
            // 
            this.checkBox_log.AutoSize = true;
            this.checkBox_log.Location = new System.Drawing.Point(10, 48);
            this.checkBox_log.Name = "checkBox_log";
            this.checkBox_log.Size = new System.Drawing.Size(139, 17);
            this.checkBox_log.TabIndex = 2;
            this.checkBox_log.Text = "Benchmark log file name";
            this.checkBox_log.UseVisualStyleBackColor = true;
            this.checkBox_log.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // textBox_log
            // 
            this.textBox_log.Location = new System.Drawing.Point(220, 46);
            this.textBox_log.Name = "textBox_log";
            this.textBox_log.Size = new System.Drawing.Size(200, 20);
            this.textBox_log.TabIndex = 3;
            this.textBox_log.Text = "benchmark";
            // 
            // groupBox_expert
            // 
            this.groupBox_expert.Controls.Add(this.checkBox_expert);
            this.groupBox_expert.Controls.Add(this.textBox_expert);
            this.groupBox_expert.Location = new System.Drawing.Point(12, 290);
            this.groupBox_expert.Name = "groupBox_expert";
            this.groupBox_expert.Size = new System.Drawing.Size(536, 124);
            this.groupBox_expert.TabIndex = 6;
            this.groupBox_expert.TabStop = false;
            this.groupBox_expert.Text = "Expert settings";
            // 
            // checkBox_expert
            // 
            this.checkBox_expert.AutoSize = true;
            this.checkBox_expert.Location = new System.Drawing.Point(10, 20);
            this.checkBox_expert.Name = "checkBox_expert";
            this.checkBox_expert.Size = new System.Drawing.Size(122, 17);
            this.checkBox_expert.TabIndex = 0;
            this.checkBox_expert.Text = "Use expert settings";
            this.checkBox_expert.UseVisualStyleBackColor = true;
            this.checkBox_expert.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // textBox_expert
            // 
            this.textBox_expert.Location = new System.Drawing.Point(10, 44);
            this.textBox_expert.Multiline = true;
            this.textBox_expert.Name = "textBox_expert";
            this.textBox_expert.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_expert.Size = new System.Drawing.Size(516, 70);
            this.textBox_expert.TabIndex = 1;
            // 
            // button_start
            // 
            this.button_start.Location = new System.Drawing.Point(12, 422);
            this.button_start.Name = "button_start";
            this.button_start.Size = new System.Drawing.Size(75, 23);
            this.button_start.TabIndex = 7;
            this.button_start.Text = "Start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // button_stop
            // 
            this.button_stop.Enabled = false;
            this.button_stop.Location = new System.Drawing.Point(93, 422);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(75, 23);
            this.button_stop.TabIndex = 8;
            this.button_stop.Text = "Stop";
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // label_status
            // 
            this.label_status.Location = new System.Drawing.Point(180, 427);
            this.label_status.Name = "label_status";
            this.label_status.Size = new System.Drawing.Size(368, 13);
            this.label_status.TabIndex = 9;
            this.label_status.Text = "Ready";
            // 
            // listView_results
            // 
            this.listView_results.FullRowSelect = true;
            this.listView_results.GridLines = true;
            this.listView_results.HideSelection = false;
            this.listView_results.Location = new System.Drawing.Point(12, 453);
            this.listView_results.Name = "listView_results";
            this.listView_results.Size = new System.Drawing.Size(536, 185);
            this.listView_results.TabIndex = 10;
            this.listView_results.UseCompatibleStateImageBehavior = false;
            this.listView_results.View = System.Windows.Forms.View.Details;
            // 
            // OptimizationWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 650);
            this.Controls.Add(this.listView_results);
            this.Controls.Add(this.label_status);
            this.Controls.Add(this.button_stop);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.groupBox_expert);
            this.Controls.Add(this.groupBox_runs);
            this.Controls.Add(this.groupBox_stop);
            this.Controls.Add(this.radioButton_maximize);
            this.Controls.Add(this.radioButton_minimize);
            this.Controls.Add(this.comboBox_preset);
            this.Controls.Add(this.label_preset);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "OptimizationWindow";
            this.Text = "Opossum – Optimization";
            this.Activated += new System.EventHandler(this.OptimizationWindow_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OptimizationWindow_FormClosing);
            this.Load += new System.EventHandler(this.OptimizationWindow_Load);
            this.groupBox_stop.ResumeLayout(false);
            this.groupBox_stop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_maxIter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_maxIterNoProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_maxDuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_targetObjVal)).EndInit();
            this.groupBox_runs.ResumeLayout(false);
            this.groupBox_runs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_runs)).EndInit();
            this.groupBox_expert.ResumeLayout(false);
            this.groupBox_expert.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
