namespace HealthEntities
{
    /// <summary>
    /// 医生
    /// </summary>
    public class Doctor
    {
        /// <summary>
        /// 医生编号
        /// </summary>
        public string OID;
    }
}
