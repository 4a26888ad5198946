namespace Obrabex.Sdx.DemLibrary.Tasks
{
    public enum ValidateResult
    {
        /// <summary>
        /// Default value; PreDemSelectionWorkFlow leaves both of its flags unchanged for it.
        /// </summary>
        Unknown,
        Succeeded,
        Failed,
        Cancelled,
    }
}
