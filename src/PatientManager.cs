namespace HealthEntities
{
    /// <summary>
    /// 当前病人，截图文件名按病人和医生编号命名
    /// </summary>
    public class PatientManager : UnitySingleton<PatientManager>
    {
        /// <summary>
        /// 当前病人
        /// </summary>
        public Patient CurrentPatient;
    }
}
