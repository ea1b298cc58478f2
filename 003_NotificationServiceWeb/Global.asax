<%@ Application Codebehind="Global.asax.cs" Inherits="NotificationServiceWeb.MvcApplication" Language="C#" %>
