namespace Models.Recruitment
{
    public partial class PersonalInterviewStagesModel
    {
        /// <summary>Subject of the invitation e-mail sent for the stage.</summary>
        public string Subject { get; set; }

        /// <summary>Body of the invitation e-mail sent for the stage.</summary>
        public string Body { get; set; }
    }
}
