namespace BelveNex.SMC.GUI.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// The task editor program a task's Edit starts (OperationManager.TaskEditorPath),
        /// relative to the console's folder unless rooted. BelveNex.SMC.GUI.dll.config can name
        /// another one.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("BelveNex.TaskEditor.exe")]
        public string TaskEditorPath
        {
            get { return (string)this["TaskEditorPath"]; }
        }

        /// <summary>
        /// The workflow designer program a workflow's Edit starts
        /// (OperationManager.WorkflowDesignerPath), relative to the console's folder unless rooted.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("BelveNex.WorkflowDesigner.exe")]
        public string WorkflowDesignerPath
        {
            get { return (string)this["WorkflowDesignerPath"]; }
        }
    }
}
