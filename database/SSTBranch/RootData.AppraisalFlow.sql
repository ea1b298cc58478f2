-- The mails of the evaluation elements' cycle (Appraisal: ApprovalEvaluationElementsEmployeeController,
-- ApprovalEvaluationElementFinalController; fields of Models.Common.SendNotificationToMangerFields): the elements pushed
-- to the employees (EmailTemplateCodes.PushEvaluationElementsEmployee 133), the final elements sent to the employee and the
-- evaluation approved (EmailTemplateTypes 449, 450). After Root.sql creates EmailTemplate; each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (133, N'Evaluation elements pushed to the employees', N'إرسال عناصر التقييم للموظفين'),
    (449, N'Final evaluation elements', N'اعتماد عناصر التقييم النهائية'),
    (450, N'Evaluation approved', N'اعتماد التقييم')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (133, N'Evaluation elements pushed to the employees', N'إرسال عناصر التقييم للموظفين', N'Your evaluation elements',
        N'<p>The elements of @Model.EvaluationTypeEn (@Model.PeriodFromDate - @Model.PeriodToDate) are waiting for your opinion.</p>'),
    (449, N'Final evaluation elements', N'اعتماد عناصر التقييم النهائية', N'Your final evaluation elements',
        N'<p>Your final elements of @Model.EvaluationTypeEn (@Model.PeriodFromDate - @Model.PeriodToDate) are approved.</p>'),
    (450, N'Evaluation approved', N'اعتماد التقييم', N'Your evaluation is approved',
        N'<p>Your evaluation of @Model.EvaluationTypeEn (@Model.PeriodFromDate - @Model.PeriodToDate) is approved.</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
