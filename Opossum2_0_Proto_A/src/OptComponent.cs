/*
 * Defines the Grasshopper component that opens the optimization and license windows, finds the
 * variables, objective and simulators on the canvas through GrasshopperInOut, and saves and
 * restores its setup and result table with the document. Write puts everything into one
 * "OpossumData" chunk: the counts and Guids of variables, simulators and objectives, and, while
 * Serialize is true, the optimization type, the result status and one indexed row per point of
 * Points. Read rebuilds the Guid lists and, from those rows, a fresh Points collection. It then
 * marks the results as loaded from file, so the next Write reuses the stored counts instead of
 * querying GhInOut. The label constants name each chunk entry, and both sides must use the same
 * ones.
 */
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Attributes;
using System.ComponentModel;
using System.Globalization;
using Grasshopper.Kernel.Data;
using System.Threading;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// OptComponent hooked to Grasshopper; handles main logic of Opossum and user interaction with Grasshopper
    /// </summary>
    public class OptComponent : GH_Component
    {
        /// <summary>
        /// Passed to the base constructor as the component's nickname and tested by IsMopossum and
        /// IsVopossum; with this value both flags are true, since the string holds both "M" and
        /// "V", so the Surrogate output is registered.
        /// </summary>
        public static string version = "MOVOpossum 3.0.0";
        #region class fields
        /// <summary>
        /// Created on first use by ShowOptimizationWindow and created again whenever it is null or
        /// has been disposed, so closing the window does not block reopening it.
        /// </summary>
        internal OptimizationWindow OptimizationWindow;
        /// <summary>
        /// Handled the same way by ShowLicenseWindow.
        /// </summary>
        internal WindowLicense LicenseWindow;

        //Import of GH variable names and domains; to be avoided by using GH api whenever possible; currently some data missing on the optimization window
        public GrasshopperInOut GhInOut;
        #endregion class fields
        #region label properties
        /// <summary>
        /// Keys of the entries inside the saved chunk; Write and Read must use the same strings, so
        /// renaming one makes that entry unreadable in files already saved, and Read then shows an
        /// error or falls back to a default.
        /// </summary>
        public const string OpossumDataLabel = "OpossumData";
        public const string VariableCountLabel = "variable_count";
        /// <summary>
        /// Indexed key: one entry per Guid, at positions 0 to variable_count − 1; simulator and
        /// objective use the same scheme.
        /// </summary>
        public const string VariableLabel = "variable";
        public const string SimulatorCountLabel = "simulator_count";
        public const string SimulatorLabel = "simulator";
        public const string ObjectiveCountLabel = "objective_count";
        public const string ObjectiveLabel = "objective";
        public const string OptimizationTypeLabel = "OptimizationType";
        public const string ResultSerializationStatusLabel = "ResultSerializationStatus";
        /// <summary>
        /// Number of rows Read tries to load from ParameterList and from ObjectiveList or
        /// ObjectiveValue.
        /// </summary>
        public const string PointsCountLabel = "PointsCount";
        /// <summary>
        /// Indexed by row; each entry is one point's parameters as a single comma-joined string.
        /// </summary>
        public const string ParameterListLabel = "ParameterList";
        /// <summary>
        /// Indexed by row; holds the whole objective array of a point in the multi-objective
        /// layout.
        /// </summary>
        public const string ObjectiveListLabel = "ObjectiveList";
        /// <summary>
        /// Indexed by row; holds the first objective value of a point in the single-objective
        /// layout.
        /// </summary>
        public const string ObjectiveValueLabel = "ObjectiveValue";
        public const string NumberOfObjectivesLabel = "NumberOfObjectives";
        #endregion label properties
        #region Grasshopper properties
        //icon for Opossum component
        protected override Bitmap Icon => Resources.opossumNewest_24x24_logo;

        /// <summary>
        /// Fixed type id shared by every Opossum component; getOpossumDocumentObjectList matches on
        /// it, and Grasshopper uses it to recognise the component type in saved files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("32928433-2ec8-4b2d-b330-c23d55a8a204");

        /// <summary>
        /// Written by Write in list order and rebuilt by Read, which clears it first; having no
        /// setter, the list object itself is never replaced after construction.
        /// </summary>
        public List<Guid> VariableGuids { get; }

        /// <summary>
        /// Saved and restored like VariableGuids, but these lists can be replaced through their
        /// setters, and Write saves whichever list is assigned at that moment.
        /// </summary>
        public List<Guid> SimulatorGuids { get; set; }
        public List<Guid> ObjectiveGuids { get; set; }
        #endregion Grasshopper properties
        #region opossum properties

        /// <summary>
        /// Saved and restored as an int; Read falls back to OptimizationType.Undefined when the
        /// entry is missing. Neither Write nor Read picks its layout from this value.
        /// </summary>
        public OptimizationType optimizationType { get; set; }
        /// <summary>
        /// Tells Write where the current results came from: ResultObtainedFromOptimizer makes it
        /// count objectives through GhInOut, ResultLoadedFromFile makes it reuse
        /// NumberOfObjectives, and any other value leaves both stored counts as they are.
        /// </summary>
        public ResultSerializationStatus resultSerializationStatus { get; set; }

        /// <summary>
        /// Case-sensitive substring tests on version, so the word "Opossum" itself contributes
        /// neither letter.
        /// </summary>
        public bool IsMopossum => version.Contains("M");
        public bool IsVopossum => version.Contains("V");
        /// <summary>
        /// Result table: each key is a point's parameter values and each value its objective
        /// values, one per objective. Write walks it by index, and Read replaces it with a newly
        /// built collection.
        /// </summary>
        public IEnumerable<KeyValuePair<IList<decimal>, IList<double>>> Points{ get; set; }
        /// <summary>
        /// Number of rows in the saved table; set from the rows actually written when results come
        /// from the optimizer, or taken from the file by Read.
        /// </summary>
        public int PointsCount { get; set; }
        /// <summary>
        /// Objective count saved with the table; Read uses it to choose the multi-objective layout
        /// (more than 1), the single-objective layout (exactly 1) or no rows at all (0 or less).
        /// </summary>
        public int NumberOfObjectives { get; set; }

        /// <summary>
        /// Set by Read to true for multi-objective results and to false for single-objective ones;
        /// left unchanged when the stored objective count is 0.
        /// </summary>
        public bool IsHypervolumeDisplayed { get; set; }
        /// <summary>
        /// Not saved itself; when false, Write stores only the Guid lists and Read loads only
        /// those. A file saved with it false and read with it true lacks the result entries, so
        /// Read falls back to its defaults.
        /// </summary>
        public bool Serialize = true;
        #endregion opossum properties

        #region overriden methods
        /// <summary>
        /// Initializes a new instance of the OptComponent class.
        /// </summary>
        public OptComponent() : base("Opossum", version, "Opossum provides model-based, gradient-free, and global optimization with single and multiple objectives. Its GUI is based on Galapagos; the optimization back-end relies on the RBFOpt library (https://projects.coin-or.org/RBFOpt/wiki), CMA-ES (https://github.com/CMA-ES/pycma), and pygmo (https://esa.github.io/pygmo2/).", "Params", "Util")
        {
            // Gives this instance its own InstanceGuid, which Write logs and Grasshopper uses to
            // tell separate copies of the component apart.
            NewInstanceGuid();

            OptimizationWindow = null;
            // The Guid lists start empty and Points starts null, so Write on a fresh component
            // saves counts of 0 and no rows.
            VariableGuids = new List<Guid>();
            SimulatorGuids = new List<Guid>();
            ObjectiveGuids = new List<Guid>();
        }

        /// <summary>
        /// Places the component in the sixth group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Is called by the Grasshopper framework in order to create inputs.
        /// </summary>
        /// <param name="pManager">The input parameter manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        /// <summary>
        /// Is called by the Grasshopper framework in order to create outputs.
        /// V-Opossum: Creates output for surrogate model visualization
        /// </summary>
        /// <param name="pManager">The output parameter manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Create an output in case of V-Opossum
            if (IsVopossum)
                pManager.AddGenericParameter("Surrogate", "S", "Surrogate Model for Interactive Visualization", GH_ParamAccess.item);
        }

        /// <summary>
        /// Grasshopper calls this to build the component's attributes; here it installs
        /// OptComponentAttributes in place of the default ones.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new OptComponentAttributes(this);
        }

        #endregion overriden methods
        #region Opossum methods
        /// <summary>
        /// Shows the license window, creating it only when none exists or the previous one was
        /// disposed; centering and registration with the editor's form manager happen only on
        /// creation, so a reused window keeps its position.
        /// </summary>
        public void ShowLicenseWindow()
        {
            var editor = Instances.DocumentEditor;

            if (LicenseWindow == null || LicenseWindow.IsDisposed)
            {
                LicenseWindow = new WindowLicense(this)
                {
                    StartPosition = FormStartPosition.Manual
                };
                GH_WindowsFormUtil.CenterFormOnWindow(LicenseWindow, editor, true);
                editor.FormShepard.RegisterForm(LicenseWindow);
            }
            // Passing the editor as owner keeps the window in front of the editor.
            LicenseWindow.Show(editor);
        }

        /// <summary>
        /// Shows the optimzation window.
        /// </summary>
        public void ShowOptimizationWindow()
        {
            Debug.WriteLine("OptComponent ShowOptimizationWindow");

            var editor = Instances.DocumentEditor;

            // As with the license window, a live window is reused and only shown again.
            if (OptimizationWindow == null || OptimizationWindow.IsDisposed)
            {
                Debug.WriteLine("OptComponent ShowOptimizationWindow Create new window");
                //change culture (because of problem if default culture uses commas in double numbers instead of decimal points)
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // The thread culture set just above stays invariant after this method returns, so
                // later number formatting and parsing on this thread use "." as the decimal mark;
                // it is changed only when a new window is created.
                OptimizationWindow = new OptimizationWindow(this)
                {
                    StartPosition = FormStartPosition.Manual
                };
                GH_WindowsFormUtil.CenterFormOnWindow(OptimizationWindow, editor, true);
                editor.FormShepard.RegisterForm(OptimizationWindow);
            }
            OptimizationWindow.Show(editor);
        }

        /// <summary>
        /// Gets the list of GH components in the document with the given component Guid.
        /// </summary>
        /// <param name="input_Guid_string">The GUID of the GH component to be searched for in the document.</param>
        /// <returns>The list of GH components with same GUID as the input_Guid_string</returns>
        public List<IGH_DocumentObject> getGrasshopperDocumentObjectList(string input_Guid_string)
        {
            // created new list for storing the documentObjects
            List<IGH_DocumentObject> exportDocumentObjectList = new List<IGH_DocumentObject>();

            // get Grasshopper document
            GH_Document doc = this.OnPingDocument();

            // find documentObject in Grasshopper document
            foreach (IGH_DocumentObject documentObject in doc.Objects)
            {
                // ComponentGuid identifies the type of an object, not the instance, so every copy
                // of the same component matches.
                string componentGuid;
                try
                {
                    componentGuid = documentObject.ComponentGuid.ToString();
                }
                catch (Exception ex)
                {
                    // A failure to read the Guid is logged instead of ending the search, so the
                    // remaining objects are still checked.
                    Debug.WriteLine("PJ OptimizationComponent getGrasshopperDocumentObjectList cannot get documentObject Component GUID " + ex.Message);
                    componentGuid = "";
                }

                // The comparison is on the string form, so input_Guid_string must be in
                // Guid.ToString()'s default format (lower-case, hyphenated) to match.
                if (componentGuid == input_Guid_string)
                {
                    try
                    {
                        Debug.WriteLine("PJ OptimizationComponent getGrasshopperDocumentObjectList");
                        Debug.WriteLine("Name " + documentObject.Name.ToString());
                        Debug.WriteLine("NickName " + documentObject.NickName.ToString());
                        Debug.WriteLine("Component GUID " + documentObject.ComponentGuid.ToString());
                        Debug.WriteLine("Instance GUID " + documentObject.InstanceGuid.ToString());
                        Debug.WriteLine(input_Guid_string);
                        Debug.WriteLine("");
                        // add documentObject to export list
                        exportDocumentObjectList.Add(documentObject);
                    }
                    catch (Exception ex)
                    {
                        // The logging and the Add share one try, so a failure while logging the
                        // object's names also leaves the object out of the result.
                        Debug.WriteLine("PJ OptimizationComponent getGrasshopperDocumentObjectList cannot add documentObject " + ex.Message);
                    }
                }
            }
            // return
            return exportDocumentObjectList;
        }

        /// <summary>
        /// Gets the list of GH components in the document with the same Guid as the Opossum Optimization component.
        /// </summary>
        /// <returns>The list of GH components with same GUID as the Opossum Optimization component.</returns>
        public List<IGH_DocumentObject> getOpossumDocumentObjectList()
        {
            // Returns every Opossum component in the document, this one included, since they all
            // share the same ComponentGuid.
            return getGrasshopperDocumentObjectList(this.ComponentGuid.ToString());
        }

        /// <summary>
        /// Builds a new GrasshopperInOut and asks it for the variables, then the objective, then
        /// the simulators. Because the checks are chained with else-if, a failed step stops the
        /// later ones. GhInOut stays assigned even after a failure, so Write will still use it.
        /// </summary>
        public void SetupGhIO()
        {
            GhInOut = new GrasshopperInOut(this);

            // Each step is tested on its own, so the message names the one that failed.
            if (!GhInOut.SetInputs())
            {
                ErrorMessage.ShowError("Getting Variables failed", true);
            }
            else if (!GhInOut.SetOutput())
            {
                ErrorMessage.ShowError("Getting Objective failed", true);
            }
            else if (!GhInOut.SetSimulators())
            {
                ErrorMessage.ShowError("Getting Simulator Component(s) failed", true);
            }
            else Debug.WriteLine("OptComponent SetupGhIO succeded!");
        }

        #endregion Opossum methods

        #region component virtuals

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The da object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Output the component as surrogate model in case of V-Opossum
            if (IsVopossum)
            {
                // Sends the component itself to output 0, the Surrogate output that
                // RegisterOutputParams creates under the same IsVopossum test.
                da.SetData(0, this);
            }
        }

        /// <summary>
        /// Called by Grasshopper just before the component is saved.
        /// This is where you should save all the data in the Container to the GH_IWriter.
        /// </summary>
        /// <param name="writer"></param>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Write stores everything under one child chunk; each entry has its own try, so a
            // failure shows an error and the remaining entries are still attempted.
            GH_IO.Serialization.GH_IWriter opossumData = null;
            // Local counts for this pass; numberOfObjectives stays 0 unless the result status sets
            // it below.
            int numberOfObjectives = 0;
            // columnCount is only reported in debug output.
            int columnCount = 0;
            int pointsCount = 0;
            try
            {
                opossumData = writer.CreateChunk(OpossumDataLabel);
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed OpossumData" +
                     Environment.NewLine + ex.ToString(), true);
            }

            try
            {
                // Each count is written before its indexed entries, so Read knows how many indices
                // to fetch.
                opossumData.SetInt32(VariableCountLabel, VariableGuids.Count);
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed variable_count" +
                     Environment.NewLine + ex.ToString(), true);
            }
            try
            {
                for (int i = 0; i < VariableGuids.Count; i++)
                {
                    // The entries share one key and are told apart by the index i, from 0 to Count
                    // − 1.
                    opossumData.SetGuid(VariableLabel, i, VariableGuids[i]);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed variable" +
                     Environment.NewLine + ex.ToString(), true);
            }
            try
            {
                opossumData.SetInt32(SimulatorCountLabel, SimulatorGuids.Count);
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed simulator_count" +
                     Environment.NewLine + ex.ToString(), true);
            }
            try
            {
                for (int i = 0; i < SimulatorGuids.Count; i++)
                {
                    opossumData.SetGuid(SimulatorLabel, i, SimulatorGuids[i]);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed simulator" +
                     Environment.NewLine + ex.ToString(), true);
            }
            try
            {
                opossumData.SetInt32(ObjectiveCountLabel, ObjectiveGuids.Count);
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed objective_count" +
                     Environment.NewLine + ex.ToString(), true);
            }
            try
            {
                for (int i = 0; i < ObjectiveGuids.Count; i++)
                {
                    opossumData.SetGuid(ObjectiveLabel, i, ObjectiveGuids[i]);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed objective" +
                     Environment.NewLine + ex.ToString(), true);
            }
            Debug.WriteLine(string.Format("OptComponent Write Serialize is {0}", Serialize));

            //if Serialize flag is turned off, WriteIO is finished; otherwise, results are written as well
            if (!Serialize)
                return base.Write(writer);

            try
            {
                // Enums are stored as their int values, so reordering the members of
                // OptimizationType or ResultSerializationStatus changes what saved numbers mean
                // unless the members have explicit values.
                opossumData.SetInt32(OptimizationTypeLabel, (int)optimizationType);
                Debug.WriteLine("OptComponent Write OptimizationType: " + optimizationType.ToString() + " serialized successfully");
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed OptimizationType" +
                     Environment.NewLine + ex.ToString(), true);
            }
            try
            {
                opossumData.SetInt32(ResultSerializationStatusLabel, (int)resultSerializationStatus);
                Debug.WriteLine("OptComponent Write ResultSerializationStatus: " + resultSerializationStatus.ToString() + " serialized successfully");
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed ResultSerializationStatus" +
                     Environment.NewLine + ex.ToString(), true);
            }

            // The layout below depends on GhInOut.IsMultiObjective, so without GhInOut the points
            // and the PointsCount and NumberOfObjectives entries are left out; Read then assumes 0
            // for both and loads no points.
            if (GhInOut == null)
                return base.Write(writer);

            Debug.WriteLine(string.Format("OptComponent Write Opossum Instance GUID {0}", this.InstanceGuid));
            Debug.WriteLine(string.Format("OptComponent WriteIsMultipleObjective {0}", GhInOut.IsMultiObjective));

            // The layout is chosen from the current GhInOut, not from optimizationType: the
            // multi-objective branch writes full objective arrays under ObjectiveList, the
            // single-objective branch one value under ObjectiveValue.
            if (GhInOut.IsMultiObjective)
            {
                // With no points, no rows are written, but the PointsCount entry further down
                // still is.
                if (Points != null && Points.Count() > 0)
                {
                    // Rows are numbered as they are written, so a skipped point leaves no gap.
                    pointsCount = 0;
                    // Taken from the first point only and used for debug output.
                    columnCount = Points.ElementAt(0).Value.Count<double>();

                    // Results fresh from the optimizer take their objective count from GhInOut; an
                    // objective reading that is null, empty or a single NaN gives a count of 0.
                    if (resultSerializationStatus == ResultSerializationStatus.ResultObtainedFromOptimizer)
                    {
                        List<double> tempObjectiveValues = new List<double>();
                        if (GhInOut != null)
                        {
                            tempObjectiveValues = GhInOut.GetObjectiveValues();
                        }

                        // For example, a reading of [NaN] gives 0, while a reading of [3.2, 1.5]
                        // gives GhInOut.ObjectiveN.
                        if (tempObjectiveValues == null || tempObjectiveValues.Count < 1 || (tempObjectiveValues.Count == 1 && double.IsNaN(tempObjectiveValues[0])))
                        {
                            numberOfObjectives = 0;
                        }
                        else
                        {
                            if (GhInOut != null)
                            {
                                numberOfObjectives = GhInOut.ObjectiveN;
                            }
                        }
                    }
                    else if (resultSerializationStatus == ResultSerializationStatus.ResultLoadedFromFile)
                    {
                        // Results loaded from a file keep the count Read stored.
                        numberOfObjectives = NumberOfObjectives;
                    }
                    Debug.WriteLine("PJ multiple numberOfObjectives " + numberOfObjectives.ToString());

                    for (int pointsCounter = 0; pointsCounter < Points.Count(); pointsCounter++)
                    {
                        // A failure on one row is logged and that row is skipped. The next row
                        // takes its number, since Read stops at the first missing row.
                        try
                        {
                            //Debugging
                            for (int objectivesCounter = 0; objectivesCounter < numberOfObjectives; objectivesCounter++)
                            {
                                // The debug loop indexes Value up to numberOfObjectives, so a
                                // point with fewer values than that throws here and its whole row
                                // is skipped before anything of it is written.
                                double objectiveValue = 0;
                                objectiveValue = Points.ElementAt(pointsCounter).Value[objectivesCounter];
                                Debug.WriteLine("PJ pointsMultiple objective y x " + pointsCounter.ToString() + " " + objectivesCounter.ToString() + " " + objectiveValue.ToString());
                            }
                            //Debugging

                            // name objective based on the row counter as labelname is fixed
                            opossumData.SetDoubleArray(ObjectiveListLabel, pointsCount, Points.ElementAt(pointsCounter).Value.ToArray<double>());
                            IList<decimal> tempParameterList = Points.ElementAt(pointsCounter).Key;
                            // A point with no parameters is not counted, so the next point
                            // overwrites its ObjectiveList entry.
                            string joinedPointKey = "";

                            // Only a point with parameters writes a ParameterList entry and
                            // advances pointsCount, which becomes PointsCount when results come
                            // from the optimizer.
                            if (tempParameterList != null && tempParameterList.Count > 0)
                            {
                                //Debugging
                                for (int parameterCounter = 0; parameterCounter < tempParameterList.Count; parameterCounter++)
                                {
                                    Debug.WriteLine("PJ pointsMultiple parameter y x " + pointsCounter.ToString() + " " + parameterCounter.ToString() + " " + tempParameterList[parameterCounter].ToString());
                                }
                                //Debugging

                                joinedPointKey = string.Join(",", Points.ElementAt(pointsCounter).Key.Select(v => v.ToString(CultureInfo.InvariantCulture)));
                                Debug.WriteLine("PJ joinedPointKey " + joinedPointKey);

                                // For example, parameters [1.5, 2, 0.25] are stored as
                                // "1.5,2,0.25"; the invariant culture keeps "." as the decimal
                                // mark, so the comma stays a pure separator.
                                opossumData.SetString(ParameterListLabel, pointsCount, joinedPointKey);
                                pointsCount++;

                            } //end if found parameters

                        } //end try
                        catch (Exception ex)
                        {
                            Debug.WriteLine("PJ pointsMultiple serialization error " + ex.Message);
                        } //end catch

                    }

                    Debug.WriteLine("PJ pointsMultiple after serialization");

                } //end if multiple objectives Points != null && Points.Count() > 0

            } //end if multiple objectives 
            else
            { //else single objective

                if (Points != null && Points.Count() > 0)
                {
                    pointsCount = 0;
                    columnCount = 1;

                    // Same count rule as the multi-objective branch; GhInOut is used without a
                    // null test because it was checked before the branch.
                    if (resultSerializationStatus == ResultSerializationStatus.ResultObtainedFromOptimizer)
                    {
                        List<double> tempObjectiveValues;
                        tempObjectiveValues = GhInOut.GetObjectiveValues();

                        if (tempObjectiveValues == null || tempObjectiveValues.Count < 1 || (tempObjectiveValues.Count == 1 && double.IsNaN(tempObjectiveValues[0])))
                        {
                            numberOfObjectives = 0;
                        }
                        else
                        {
                            numberOfObjectives = GhInOut.ObjectiveN;
                        }
                    }
                    else if (resultSerializationStatus == ResultSerializationStatus.ResultLoadedFromFile)
                    {
                        numberOfObjectives = NumberOfObjectives;
                    }
                    Debug.WriteLine("PJ single numberOfObjectives " + numberOfObjectives.ToString());

                    for (int pointsCounter = 0; pointsCounter < Points.Count(); pointsCounter++)
                    {
                        try
                        {
                            // Only the first objective of each point is saved; a point with an
                            // empty value list throws on Value[0] and its row is skipped.
                            double objectiveValue = 0;
                            //Debugging
                            objectiveValue = Points.ElementAt(pointsCounter).Value[0];
                            Debug.WriteLine("PJ points objective y " + pointsCounter.ToString() + " " + objectiveValue.ToString());
                            //Debugging

                            // name objective based on the row counter as labelname is fixed
                            opossumData.SetDouble(ObjectiveValueLabel, pointsCount, objectiveValue);

                            // As in the multi-objective branch, a point without parameters has
                            // already written its ObjectiveValue at row pointsCount but does not
                            // advance it, so the next point overwrites that value.
                            IList<decimal> tempParameterList = Points.ElementAt(pointsCounter).Key;
                            string joinedPointKey = "";
                            if (tempParameterList != null && tempParameterList.Count > 0)
                            {
                                //Debugging
                                for (int parameterCounter = 0; parameterCounter < tempParameterList.Count; parameterCounter++)
                                {
                                    Debug.WriteLine("PJ points parameter y x " + pointsCounter.ToString() + " " + parameterCounter.ToString() + " " + tempParameterList[parameterCounter].ToString());
                                }
                                //Debugging

                                joinedPointKey = string.Join(",", Points.ElementAt(pointsCounter).Key.Select(v => v.ToString(CultureInfo.InvariantCulture)));
                                Debug.WriteLine("PJ joinedPointKey " + joinedPointKey);

                                // For example, three points that all have parameters fill rows 0,
                                // 1 and 2 and leave pointsCount at 3.
                                opossumData.SetString(ParameterListLabel, pointsCount, joinedPointKey);
                                pointsCount++;

                            } //end if found parameters

                        } //end try
                        catch (Exception ex)
                        {
                            Debug.WriteLine("PJ points serialization error " + ex.Message);
                        } //end catch

                    }
                    Debug.WriteLine("PJ points after serialization");

                } //end if single objective Points != null && Points.Count() > 0

            } //end else single objective

            // Only fresh optimizer results update the stored counts from this pass; for results
            // loaded from a file, PointsCount and NumberOfObjectives keep the values Read gave
            // them and are written back unchanged, so a file read with PointsCount 5 is saved
            // again with 5.
            if (resultSerializationStatus == ResultSerializationStatus.ResultObtainedFromOptimizer)
            {
                PointsCount = pointsCount; //set number of points in the results data table
                NumberOfObjectives = numberOfObjectives;
            }

            //Debugging
            if (GhInOut.IsMultiObjective)
            {
                Debug.WriteLine("PJ multiple objective PointsCount " + PointsCount.ToString());
                Debug.WriteLine("PJ multiple objective columnCount " + columnCount.ToString());
                Debug.WriteLine("PJ multiple objective NumberOfObjectives " + NumberOfObjectives.ToString());
            }
            else //single objective
            {
                Debug.WriteLine("PJ single objective PointsCount " + PointsCount.ToString());
                Debug.WriteLine("PJ single objective columnCount " + columnCount.ToString());
                Debug.WriteLine("PJ single objective NumberOfObjectives " + NumberOfObjectives.ToString());
            }
            //Debugging

            try
            {
                // Read loads at most this many rows and stops earlier at the first row it cannot
                // read.
                opossumData.SetInt32(PointsCountLabel, PointsCount);
                Debug.WriteLine("PJ PointsCount with value " + PointsCount.ToString() + " serialized successfully");
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed PointsCount" +
                     Environment.NewLine + ex.ToString(), true);
            }

            try
            {
                // Read picks its layout from this value, not from optimizationType.
                opossumData.SetInt32(NumberOfObjectivesLabel, NumberOfObjectives);
                Debug.WriteLine("PJ NumberOfObjectives with value " + NumberOfObjectives.ToString() + " serialized successfully");
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Serialization failed NumberOfObjectives" +
                     Environment.NewLine + ex.ToString(), true);
            }

            // base.Write adds the standard component data; every return path of this method ends
            // with it.
            return base.Write(writer);
        }

        /// <summary>
        /// Called by Grasshopper just after the component is loaded, but prior to the Solution method being triggered.
        /// This is where you should load all the data from the GH_IReader to the Container.
        /// </summary>
        /// <param name="reader"></param>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Cleared first, so reading into an existing instance replaces its Guid lists instead
            // of appending to them.
            VariableGuids.Clear();
            SimulatorGuids.Clear();
            ObjectiveGuids.Clear();

            GH_IReader opossumData;
            try
            {
                // If FindChunk throws, the error is shown and only the base component data is
                // read.
                opossumData = reader.FindChunk(OpossumDataLabel);
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowError("Deserialization failed, probably due to a failed save or crash OpossumData" +
                     Environment.NewLine + ex.ToString(), true);

                return base.Read(reader);
            }

            // With no chunk, none of Opossum's own state is loaded and resultSerializationStatus
            // keeps its previous value.
            if (!(opossumData is null))
            {
                try
                {
                    // The count is read again on each pass of the loop; if it is missing, the
                    // exception ends the loop with the list empty, and if one Guid fails, the
                    // Guids before it are kept.
                    for (int i = 0; i < opossumData.GetInt32(VariableCountLabel); i++)
                    {
                        VariableGuids.Add(opossumData.GetGuid(VariableLabel, i));
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage.ShowError("Deserialization failed, probably due to a failed save or crash variable" +
                         Environment.NewLine + ex.ToString(), true);
                }
                try
                {
                    for (int i = 0; i < opossumData.GetInt32(SimulatorCountLabel); i++)
                    {
                        SimulatorGuids.Add(opossumData.GetGuid(SimulatorLabel, i));
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage.ShowError("Deserialization failed, probably due to a failed save or crash simulator" +
                         Environment.NewLine + ex.ToString(), true);
                }
                try
                {
                    for (int i = 0; i < opossumData.GetInt32(ObjectiveCountLabel); i++)
                    {
                        ObjectiveGuids.Add(opossumData.GetGuid(ObjectiveLabel, i));
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage.ShowError("Deserialization failed, probably due to a failed save or crash objective" +
                         Environment.NewLine + ex.ToString(), true);
                }
                Debug.WriteLine(string.Format("Serialize is {0}", Serialize));

                //if Serialize flag is turned off, reading is finished; otherwise, results are read as well
                if (!Serialize) return base.Read(reader);

                //optimizationType enum indicates if the serialization is for single or multiple objective results
                try
                {
                    // A missing entry, as in a file saved while Serialize was false, falls back to
                    // Undefined without showing an error.
                    optimizationType = (OptimizationType)opossumData.GetInt32(OptimizationTypeLabel);
                    Debug.WriteLine("PJ OptimizationType deserialized successfully as " + optimizationType.ToString());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Deserialization failed, probably due to a failed save or crash OptimizationType" +
                         Environment.NewLine + "Assuming " + OptimizationType.Undefined.ToString() + Environment.NewLine + ex.ToString());
                    optimizationType = OptimizationType.Undefined;
                }

                try
                {
                    resultSerializationStatus = (ResultSerializationStatus)opossumData.GetInt32(ResultSerializationStatusLabel);
                    Debug.WriteLine("PJ ResultSerializationStatus deserialized successfully as " + resultSerializationStatus.ToString());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Deserialization failed, probably due to a failed save or crash ResultSerializationStatus" +
                         Environment.NewLine + "Assuming " + ResultSerializationStatus.Undefined.ToString() + Environment.NewLine + ex.ToString());
                    resultSerializationStatus = ResultSerializationStatus.Undefined;
                }

                try
                {
                    // Missing counts fall back to 0, which makes the table below load nothing.
                    PointsCount = opossumData.GetInt32(PointsCountLabel);
                    Debug.WriteLine("PJ PointsCount deserialized successfully as " + PointsCount.ToString());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Deserialization failed, probably due to a failed save or crash PointsCount" +
                         Environment.NewLine + "Assuming 0 " + Environment.NewLine + ex.ToString());
                    PointsCount = 0;
                }

                try
                {
                    NumberOfObjectives = opossumData.GetInt32(NumberOfObjectivesLabel);
                    Debug.WriteLine("PJ NumberOfObjectives deserialized successfully as " + NumberOfObjectives.ToString());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Deserialization failed, probably due to a failed save or crash NumberOfObjectives" +
                         Environment.NewLine + "Assuming 0 " + Environment.NewLine + ex.ToString());
                    NumberOfObjectives = 0;
                }

                // The stored objective count picks the layout: more than 1 reads ObjectiveList
                // arrays, exactly 1 reads ObjectiveValue entries, and 0 or less leaves Points as
                // it was.
                if (NumberOfObjectives > 1) //if results was multi-objective
                {
                    IsHypervolumeDisplayed = true;

                    // With PointsCount 0, no rows are read and Points keeps its previous contents.
                    if (PointsCount > 0)
                    {
                        // Rows are collected in a temporary dictionary and assigned to Points only
                        // after the row loop ends.
                        Dictionary<IList<decimal>, IList<double>> tempResultsData = new Dictionary<IList<decimal>, IList<double>>();

                        //deserialize objective values
                        for (int pointsCounter = 0; pointsCounter < PointsCount; pointsCounter++)
                        {
                            //deserialize parameters from row
                            string parameterString = "";
                            string[] parameterStringArray = null;
                            List<decimal> tempParameterList = new List<decimal>();
                            // Rows are read in order, and the loop stops at the first row that
                            // fails, keeping the rows before it; with PointsCount 4 and row 2
                            // unreadable, rows 0 and 1 are loaded.
                            try
                            {
                                parameterString = opossumData.GetString(ParameterListLabel, pointsCounter);
                                // Values are written in the invariant culture and joined with
                                // ",", so no decimal comma can split one number into two.
                                parameterStringArray = parameterString.Split(',');

                                for (int xCounter = 0; xCounter < parameterStringArray.Count(); xCounter++)
                                {
                                    // For example, "1.5,2" becomes [1.5m, 2m]; a piece that is not
                                    // a number throws and ends the row loop.
                                    tempParameterList.Add(Convert.ToDecimal(parameterStringArray[xCounter], CultureInfo.InvariantCulture));
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("Deserialization failed, probably due to a failed save or crash ParameterList y " + pointsCounter.ToString() +
                                    Environment.NewLine + ex.ToString());
                                break; //break from for loop if failed
                            }

                            //deserialize objective values from row
                            double[] objectiveArray = null;
                            List<double> tempObjectiveList = new List<double>();
                            try
                            {
                                // The objective array of a row is taken whole; its length is not
                                // compared with NumberOfObjectives.
                                objectiveArray = opossumData.GetDoubleArray(ObjectiveListLabel, pointsCounter);
                                tempObjectiveList = objectiveArray.ToList<double>();
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("Deserialization failed, probably due to a failed save or crash ObjectiveList y " + pointsCounter.ToString() +
                                    Environment.NewLine + ex.ToString());
                                break; //break from for loop if failed
                            }

                            //add the two above obtained lists to dictionary in memory as key value pairs
                            try
                            {
                                // Each key is a new List<decimal>, and List<T> compares by
                                // reference, so two rows with equal parameters still become
                                // separate entries.
                                tempResultsData.Add(tempParameterList, tempObjectiveList);
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("PJ error adding tempParameterList and tempObjectiveList to tempDictionary  y " + pointsCounter.ToString() +
                                    Environment.NewLine + ex.ToString());
                                break; //break from for loop if failed
                            }
                        } //end outer for loop pointsCounter

                        try
                        {
                            // If the copy throws, Points keeps its previous value.
                            Points = SerializationUtility.deepCopyMultipleObjective(tempResultsData);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("PJ error deep copying tempDictionary to pointsMultiple" +
                                Environment.NewLine + ex.ToString());
                        } //end catch

                    } //end if PointsCount > 0

                }
                else if (NumberOfObjectives == 1) //if results was single objective
                {
                    IsHypervolumeDisplayed = false;

                    if (PointsCount > 0)
                    {
                        Dictionary<IList<decimal>, IList<double>> tempResultsData = new Dictionary<IList<decimal>, IList<double>>();

                        //deserialize parameterstring and objective values
                        for (int pointsCounter = 0; pointsCounter < PointsCount; pointsCounter++)
                        {
                            //deserialize parameters from row
                            string parameterString = "";
                            string[] parameterStringArray = null;
                            List<decimal> tempParameterList = new List<decimal>();
                            try
                            {
                                parameterString = opossumData.GetString(ParameterListLabel, pointsCounter);
                                parameterStringArray = parameterString.Split(',');

                                for (int xCounter = 0; xCounter < parameterStringArray.Count(); xCounter++)
                                {
                                    tempParameterList.Add(Convert.ToDecimal(parameterStringArray[xCounter], CultureInfo.InvariantCulture));
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("Deserialization failed, probably due to a failed save or crash ParameterList y " + pointsCounter.ToString() +
                                    Environment.NewLine + ex.ToString());
                                break; //break from for loop if failed
                            }

                            //deserialize objective value
                            double tempObjectiveValue = 0;
                            try
                            {
                                // Read from ObjectiveValue, the entry Write fills in the
                                // single-objective layout.
                                tempObjectiveValue = opossumData.GetDouble(ObjectiveValueLabel, pointsCounter);
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("Deserialization failed, probably due to a failed save or crash ObjectiveValue y " + pointsCounter.ToString() +
                                    Environment.NewLine + ex.ToString());
                                break; //break from for loop if failed
                            }

                            //add the two above obtained lists to dictionary in memory as key value pairs
                            try
                            {
                                // Each value becomes a one-element list, so Points has the same
                                // shape as in the multi-objective layout.
                                tempResultsData.Add(tempParameterList, new List<double> { tempObjectiveValue });
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("PJ error adding tempParameterList and tempObjectiveValue to tempDictionary  y " + pointsCounter.ToString() +
                                    Environment.NewLine + ex.ToString());
                                break; //break from for loop if failed
                            }
                        } //end outer for loop pointsCounter

                        try
                        {
                            Points = SerializationUtility.deepCopySingleObjective(tempResultsData);

                            //check if points exists and display in debug ouput
                            if (Points != null)
                            {
                                // ObjsToStr is used here only to build the debug log line.
                                string objectiveString = Parsing.ObjsToStr(Points, 3);
                                Debug.WriteLine("OptimizationComponent Read Objectives for SOO results table from _points: " + objectiveString);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("PJ error deep copying tempDictionary to points" +
                                Environment.NewLine + ex.ToString());
                        } //end catch

                    } //end if PointsCount > 0
                }

                // Set whenever the chunk is present and Serialize is true, even if no rows were
                // loaded, so the next Write reuses the stored PointsCount and NumberOfObjectives
                // instead of counting through GhInOut.
                resultSerializationStatus = ResultSerializationStatus.ResultLoadedFromFile;
                Debug.WriteLine("PJ setting resultSerializationStatus to " + resultSerializationStatus.ToString());
            }

            // base.Read restores the standard component data after Opossum's own entries.
            return base.Read(reader);
        }
        #endregion component virtuals
    }
}
