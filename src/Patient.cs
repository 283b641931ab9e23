namespace HealthEntities
{
    /// <summary>
    /// 病人
    /// </summary>
    public class Patient
    {
        /// <summary>
        /// 病人编号
        /// </summary>
        public string OID;

        /// <summary>
        /// 主治医生
        /// </summary>
        public Doctor OwnerDoctor;
    }
}
