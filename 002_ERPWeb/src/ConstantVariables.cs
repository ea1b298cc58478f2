/*
 * Builds HTML fragments as strings for grid rows, toolbars and form footers: anchors, dropdown
 * menus and badges whose onclick or href call page-side JavaScript functions such as
 * OpenSaveWindowCommon, DeleteCommon and ConfirmActionSwal. Most builders paste caller text
 * straight into the markup and fill blank arguments from CommonRes and ValidationMessageRes
 * resource strings. Text written as #=name# or #if(...){#...#}# is Kendo template syntax, so those
 * fragments belong in column or row templates, where Kendo fills them in for each data row.
 * Composite builders such as GetActionButtons and GenerateFormActionButtons call the single-button
 * builders and wrap their output, and no state is kept between calls.
 */
#region Using Directives



using Models.Base.Resources;
using System.Collections.Generic;
using System.Linq;
using ERPWeb.Helper;
using Models.Base;

#endregion Using Directives

namespace ERPWeb
{
    public static class ConstantVariables
    {
        /// <summary>
        /// Reads the loading message from CommonRes on each access instead of caching it here.
        /// </summary>
        public static string Loading
        {
            get { return CommonRes.MsgLoading; }
        }

        /// <summary>
        /// Buttons count in grid
        /// </summary>
        public static int GridButtonCount
        {
            get { return 5; }
        }

        /// <summary>
        /// Generate details button for kendo grid
        /// </summary>
        public static string GetDetailsButton(string codeProperty, string detailsWindowTitle, string detailsUrl, string windowsId, string buttonText = "", string anchorCssClass = "btn btn-minier shadow rounded", string anchorIconCssClass = "icon glyphicon glyphicon-list")
        {
            // A null or empty buttonText falls back to CommonRes.Details. The <i> element holds a
            // non-breaking space, so the icon keeps a gap before the text.
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Details : buttonText;

            // #=codeProperty# is wrapped in single quotes, so each row passes its own value as a
            // JS string. For codeProperty "Id" and a row whose Id is 7, the click runs
            // OpenSaveWindowCommon('7' ,title ,url ,windowsId). Title, URL and window id are also
            // pasted inside single quotes, so they must not contain an apostrophe if the script is
            // to stay valid.
            string button = "<a class='" + anchorCssClass + "' onclick=\"OpenSaveWindowCommon('#=" + codeProperty + "#' ,'" + detailsWindowTitle + "' ,'" + detailsUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> ";

            return button;
        }
        public static string GetDetailsButtonMultiParams(string properties, string detailsWindowTitle, string detailsUrl, string windowsId, string buttonText = "", string anchorCssClass = "btn btn-minier btn-info shadow rounded", string anchorIconCssClass = "icon glyphicon glyphicon-list")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Details : buttonText;
            // properties is pasted unquoted as the first argument of
            // OpenSaveWindowCommonWithParams, so it must already be JavaScript expression text,
            // unlike the quoted row key in GetDetailsButton. Apart from that, only the default CSS
            // differs, adding btn-info.
            string button = "<a class='" + anchorCssClass + "' onclick=\"OpenSaveWindowCommonWithParams(" + properties + " ,'" + detailsWindowTitle + "' ,'" + detailsUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> ";
            return button;
        }
        public static string GetDetailsButtonMultiParamsNoTextli(string properties, string detailsWindowTitle, string detailsUrl, string windowsId, string buttonText = "", string anchorCssClass = "", string anchorIconCssClass = "fa-solid fa-list")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Details : buttonText;
            // An empty anchorCssClass is replaced with dropdown-item classes. Together with the
            // <li> wrapper below, this makes the result an item that fits inside a dropdown-menu
            // list.
            anchorCssClass= string.IsNullOrEmpty(anchorCssClass) ? "dropdown-item waves-effect cursor-pointer" : anchorCssClass;
            string button = "<li><a class='" + anchorCssClass + "' onclick=\"OpenSaveWindowCommonWithParams(" + properties + " ,'" + detailsWindowTitle + "' ,'" + detailsUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> </li>";
            return button;
        }
        public static string GetDetailsButtonMultiParamsNotUi(string properties, string detailsWindowTitle, string detailsUrl, string windowsId, string buttonText = "", string anchorCssClass = "", string anchorIconCssClass = "icon glyphicon glyphicon-list")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Details : buttonText;

            // Produces the same <li>-wrapped markup as GetDetailsButtonMultiParamsNoTextli, but an
            // empty anchorCssClass stays empty and the default icon uses glyphicon classes.
            string button = "<li ><a class='" + anchorCssClass + "' onclick=\"OpenSaveWindowCommonWithParams(" + properties + " ,'" + detailsWindowTitle + "' ,'" + detailsUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> </li>";
            return button;
        }

        public static string GetEditButton(string codeProperty, string editWindowTitle, string editUrl, string windowsId, string anchorCssClass = "btn btn-minier btn-info shadow rounded", string anchorIconCssClass = "ace-icon fa fa-pencil-square-o", string buttonText = "")
        {
            // In the edit builders buttonText is the last parameter, after the CSS arguments,
            // whereas GetDetailsButton takes it before them; named arguments keep callers from
            // swapping the two.
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Edit : buttonText;

            string button = "<a class='" + anchorCssClass + "' onclick=\"OpenSaveWindowCommon('#=" + codeProperty + "#' ,'" + editWindowTitle + "' ,'" + editUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> ";

            return button;
        }
        public static string GetEditButtonRedirect(string codeProperty, string jsRedirectFunctionName, string buttonText = "", string anchorCssClass = "btn btn-minier btn-info shadow rounded", string anchorIconCssClass = "ace-icon fa fa-pencil-square-o")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Edit : buttonText;

            // No window is opened here. The caller-named function receives only the quoted row
            // key, so jsRedirectFunctionName "GoEdit" with codeProperty "Id" yields
            // onclick="GoEdit('#=Id#')".
            string button = "<a class='" + anchorCssClass + "' onclick=\"" + jsRedirectFunctionName + "('#=" + codeProperty + "#')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> ";

            return button;
        }
        public static string GetEditButtonNotPopup(string codeProperty, string javaScriptFunctionName, string anchorCssClass = "btn btn-minier btn-info shadow rounded", string anchorIconCssClass = "ace-icon fa fa-pencil-square-o", string buttonText = "")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Edit : buttonText;

            // Produces exactly the same markup as GetEditButtonRedirect. Only the parameter order
            // differs, with buttonText last here.
            string button = "<a class='" + anchorCssClass + "' onclick=\"" + javaScriptFunctionName + "('#=" + codeProperty + "#')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> ";

            return button;
        }

        public static string GetJobConditionButton(string codeProperty, string editWindowTitle, string editUrl, string windowsId, string anchorCssClass = "btn btn-minier shadow rounded", string anchorIconCssClass = "icon glyphicon glyphicon-list")
        {
            // The visible text is always JobRes.JobConditionsLabel from the Recruitment resources,
            // and there is no text parameter. Otherwise the markup and call match GetEditButton.
            string button = "<a class='" + anchorCssClass + "' onclick=\"OpenSaveWindowCommon('#=" + codeProperty + "#' ,'" + editWindowTitle + "' ,'" + editUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + global::Models.Recruitment.Resources.JobRes.JobConditionsLabel + "</a> ";

            return button;
        }

        public static string GetDeleteButton(string codeProperty, string deleteUrl, string gridId, string anchorCssClass = "btn btn-minier btn-danger shadow rounded", string anchorIconCssClass = "ace-icon fa fa-trash-o", string buttonText = "", string confirmMessage = "", string funcationName = "")
        {            
            // Each blank optional argument gets a default: the delete label, the standard delete
            // confirmation message, and the client function DeleteCommon. The same argument list
            // can be routed to another client function by naming it in funcationName.
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Delete : buttonText;
            confirmMessage = string.IsNullOrEmpty(confirmMessage) ? ValidationMessageRes.DeleteMessage : confirmMessage;
            funcationName = string.IsNullOrEmpty(funcationName) ? "DeleteCommon" : funcationName;

            // Unlike the edit builders, #={2}# is not quoted, so the row value is written as a
            // bare JS literal, which suits numeric keys. CommonHelper.IsRtl is a bool and formats
            // as True or False inside quotes. For example: DeleteCommon(#=Id#, '<information>',
            // '<message>', 'False', '<url>','<grid>').
            string button = string.Format("<a class='{0}' onclick=\"{1}(#={2}#, '{3}', '{4}', '{5}', '{6}','{7}')\"><i class='{8}'>&nbsp;</i>",
                anchorCssClass, funcationName, codeProperty, ValidationMessageRes.Information, confirmMessage, CommonHelper.IsRtl, deleteUrl, gridId, anchorIconCssClass) + buttonText + "</a> ";
            
            return button;
        }

        public static string GetDeleteButtonMultiParams(string properties, string deleteUrl, string gridId, string anchorCssClass = "btn btn-minier btn-danger shadow rounded", string anchorIconCssClass = "ace-icon fa fa-trash-o", string buttonText = "")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Delete : buttonText;

            // properties goes in unquoted, like the other MultiParams builders. The confirmation
            // text is always ValidationMessageRes.DeleteMessage, and there is no override for the
            // message or the client function here.
            string button = string.Format("<a class='{0}' onclick=\"DeleteCommonWithParams({1}, '{2}', '{3}', '{4}', '{5}','{6}')\"><i class='{7}'>&nbsp;</i>",
                anchorCssClass, properties, ValidationMessageRes.Information, ValidationMessageRes.DeleteMessage, CommonHelper.IsRtl, deleteUrl, gridId, anchorIconCssClass) + buttonText + "</a> ";
            return button;
        }

        public static string GetEditButtonMultiParams(string properties, string editWindowTitle, string editUrl, string windowsId, string anchorCssClass = "btn btn-minier btn-info shadow rounded", string anchorIconCssClass = "ace-icon fa fa-pencil-square-o", string buttonText = "")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Edit : buttonText;

            // Same call as GetDetailsButtonMultiParams with edit defaults, with buttonText placed
            // last.
            string button = "<a class='" + anchorCssClass + "' onclick=\"OpenSaveWindowCommonWithParams(" + properties + " ,'" + editWindowTitle + "' ,'" + editUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> ";

            return button;
        }

        public static string GetEditButtonMultiParamsCustomFunction(string functionName, string properties, string editWindowTitle, string editUrl, string windowsId, string anchorCssClass = "btn btn-minier btn-info shadow rounded", string anchorIconCssClass = "ace-icon fa fa-pencil-square-o", string buttonText = "")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Edit : buttonText;

            // functionName replaces OpenSaveWindowCommonWithParams but receives the same four
            // arguments in the same order. The custom client function must therefore accept
            // parameters, title, URL and window id.
            string button = "<a class='" + anchorCssClass + "' onclick=\"" + functionName + "(" + properties + " ,'" + editWindowTitle + "' ,'" + editUrl + "' ,'" + windowsId + "')\"><i class='" + anchorIconCssClass + "'>&nbsp;</i>" + buttonText + "</a> ";

            return button;
        }

        public static string GetAddButton(string addWindowTitle, string addUrl, string windowsId, AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single, string buttonText = "")
        {
            // The template picks the class. Single gets a small button, Head a normal one, and
            // Child (or any other value) gets no class attribute at all. Only Single receives the
            // plus icon.
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-primary shadow rounded'" :
                                                                                addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-primary shadow rounded'" :
                                                                                string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class=' fa fa-plus'>&nbsp;</i>" : string.Empty;

            // Only an exact empty string falls back to CommonRes.Add. A null passed explicitly
            // concatenates as nothing, giving an anchor with no text.
            buttonText = buttonText == string.Empty ? CommonRes.Add : buttonText;

            // null is written as a literal first argument, so OpenSaveWindowCommon receives no row
            // key. The title, URL and window id are passed quoted.
            string button = "<a " + buttonClass + " onclick=\"OpenSaveWindowCommon(null, '" + addWindowTitle + "', '" + addUrl + "', '" + windowsId + "');\">" + iconClass + buttonText + "</a>";
            return button;
        }

        public static string GetAddButton(string javaScriptFunctionName, string addButtonTitle, AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single)
        {
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-primary shadow rounded'" :
                                                                                addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-primary shadow rounded'" :
                                                                                string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class='ace-icon fa fa-plus'>&nbsp;</i>" : string.Empty;

            // In this overload the Single template always shows CommonRes.Add and ignores
            // addButtonTitle; Head and Child show addButtonTitle.
            string addTitleValue = addButtonTemplate == AddButtonTemplate.Single ? CommonRes.Add : addButtonTitle;

            // javaScriptFunctionName is invoked with no arguments, so the function must read
            // anything it needs from the page itself.
            string button = "<a " + buttonClass + " onclick=\"" + javaScriptFunctionName + "();\">" + iconClass + addTitleValue + "</a>";

            return button;
        }

        public static string GetAddButtonEmptytext(string javaScriptFunctionName, string addButtonTitle, AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single, string cssIconClass = "fa-plus",string colorClass= "primary")
        {
            // colorClass is spliced into both the btn- class and the tooltip class, so "danger"
            // produces btn-danger and tooltip-danger.
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-"+ colorClass + " shadow rounded  p-2'" :
                                                                                addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-"+ colorClass + " shadow rounded  p-2'" :
                                                                                string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class=' fa " + cssIconClass + "'>&nbsp;</i>" : string.Empty;

            // The title appears only as a Bootstrap tooltip, because the anchor body holds just
            // the icon. With a Head or Child template the icon is empty too, so the anchor has no
            // visible content.
            var addTitleValue = string.IsNullOrEmpty(addButtonTitle) ? CommonRes.Add : addButtonTitle;

            string button = "<a data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-"+ colorClass +"' title='"+ addTitleValue + "' " + buttonClass + " onclick=\"" + javaScriptFunctionName + "();\">" + iconClass + "</a>";

            return button;
        }

        /// <summary>
        /// Navigates through href to redirectURL instead of an onclick handler. The title choice
        /// follows the javaScriptFunctionName overload of GetAddButton: Single shows CommonRes.Add,
        /// the other templates show addButtonTitle.
        /// </summary>
        public static string GetAddButtonRedirect(string redirectURL, string addButtonTitle, AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single)
        {
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-primary shadow rounded'" :
                                                                                addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-primary shadow rounded'" :
                                                                                string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class='ace-icon fa fa-plus'>&nbsp;</i>" : string.Empty;

            string addTitleValue = addButtonTemplate == AddButtonTemplate.Single ? CommonRes.Add : addButtonTitle;

            string button = "<a " + buttonClass + " href=\"" + redirectURL + "\">" + iconClass + addTitleValue + "</a>";

            return button;
        }

        public static string GetAddButtonMultiParams(string properties, string addWindowTitle, string addUrl, string windowsId, AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single)
        {
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-primary shadow rounded'" :
                                                                              addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-primary shadow rounded'" :
                                                                              string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class='ace-icon fa fa-plus'>&nbsp;</i>" : string.Empty;
            // Single shows CommonRes.Add while other templates show addWindowTitle. In every case
            // addWindowTitle is still passed to the client function as the window title.
            string addTitleValue = addButtonTemplate == AddButtonTemplate.Single ? CommonRes.Add : addWindowTitle;
            string button = "<a " + buttonClass + " onclick=\"OpenSaveWindowCommonWithParams(" + properties + ", '" + addWindowTitle + "', '" + addUrl + "', '" + windowsId + "');\">" + iconClass + addTitleValue + "</a>";
            return button;
        }

        public static string GetGridListButtons(string listHeaderTitle = "", params string[] buttonsStringList)
        {
            // buttonsStringList is a params array placed after an optional parameter, so callers
            // pass the header first. An empty header yields CommonRes.MsgOptions, and any buttons
            // follow it.
            listHeaderTitle = string.IsNullOrEmpty(listHeaderTitle) ? CommonRes.MsgOptions : listHeaderTitle;

            System.Text.StringBuilder buttons = new System.Text.StringBuilder("<div class='btn-group'> <button data-toggle='dropdown' class='btn btn-sm btn-primary shadow rounded btn-white dropdown-toggle' aria-expanded='true'> " + listHeaderTitle + " <i class='ace-icon fa fa-angle-down icon-on-right'> </i> </button> <ul class='dropdown-menu'>");

            // Each fragment gets its own <li>, so callers pass bare anchors. An empty array leaves
            // an empty menu under the toggle.
            foreach (var buttonString in buttonsStringList)
                buttons.Append("<li> " + buttonString + " </li>");

            buttons.Append("</ul></div>");

            return buttons.ToString();
        }

        private static string GetAddHeadButton(string addWindowTitle, string addUrl, string windowsId)
        {
            // The same call as GetAddButton's Head template, but the visible text is the window
            // title instead of CommonRes.Add.
            string button = "<a class='btn btn-primary shadow rounded' onclick=\"OpenSaveWindowCommon(null, '" + addWindowTitle + "', '" + addUrl + "', '" + windowsId + "');\">" + addWindowTitle + "</a>";
            return button;
        }

        private static string GetAddChildButton(string addWindowTitle, string addUrl, string windowsId) 
        {
            // The Child counterpart: no class attribute and no icon, with the window title as the
            // anchor text.
            string button = "<a onclick=\"OpenSaveWindowCommon(null, '" + addWindowTitle + "', '" + addUrl + "', '" + windowsId + "');\">" + addWindowTitle + "</a>";
            return button;
        }

        public static string GetAddButtonMultiParamsEmptytext(string properties, string addWindowTitle, string addUrl, string windowsId, AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single, bool isRedirectWindow = false, string cssIconClass = "fa-plus")
        {
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-primary shadow rounded'" :
                                                                              addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-primary shadow rounded'" :
                                                                              string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class=' fa " + cssIconClass + "'>&nbsp;</i>" : string.Empty;

            // addTitleValue feeds only the tooltip. The non-redirect branch still passes the raw
            // addWindowTitle as the window title, so an empty title gives a CommonRes.Add tooltip
            // but an empty window title.
            var addTitleValue = string.IsNullOrEmpty(addWindowTitle) ? CommonRes.Add : addWindowTitle;
            string button = "";
            // In redirect mode the title and windowsId are not passed.
            // OpenRedirectWindowCommonMultiParams receives the parameters, the URL and the literal
            // string 'False' as its third argument.
            if (isRedirectWindow)
                button = "<a  data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-primary' title='"+ addTitleValue + "' " + buttonClass + " onclick=\"OpenRedirectWindowCommonMultiParams(" + properties + ", '" + addUrl + "','False');\">" + iconClass + "</a>";
            else
                button = "<a  data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-primary' title='"+ addTitleValue + "' " + buttonClass + " onclick=\"OpenSaveWindowCommonWithParams(" + properties + ", '" + addWindowTitle + "', '" + addUrl + "', '" + windowsId + "');\">" + iconClass + "</a>";
            return button;
        }
        public static string GetAddButtonEmptytext(string addWindowTitle, string addUrl, string windowsId = "", bool isRedirectWindow = false, AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single, string buttonText = "", string cssIconClass = "fa-plus", string codeProperty = null, string colorClass = "primary")
        {
            // Single adds p-2 padding and Head adds mx-2 margin. The icon element here has no
            // &nbsp;, so in the redirect branch the anchor shows only the icon.
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-" + colorClass + " shadow rounded p-2 '" :
                                                                              addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-" + colorClass + " shadow rounded mx-2'" :
                                                                              string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class=' fa " + cssIconClass + "'></i>" : string.Empty;

            // An empty codeProperty is written as a JS null key, so the window opens in add mode.
            string code = string.IsNullOrEmpty(codeProperty)? "null" : "'#=" + codeProperty + "#'";
            string button = "";
            // The redirect branch drops windowsId and buttonText. The other branch appends
            // buttonText after the icon and uses addWindowTitle both as the tooltip and as the
            // window title.
            if (isRedirectWindow) 
                button = "<a style='margin: 0px 8px !important'  data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-" + colorClass + "' title='" + addWindowTitle + "' " + buttonClass + " onclick=\"OpenRedirectWindowCommon(" + code + ", '" + addUrl + "');\">" + iconClass + "</a>";
            else
                button = "<a style='margin: 0px 8px !important' data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-" + colorClass + "' title='" + addWindowTitle + "' " + buttonClass + " onclick=\"OpenSaveWindowCommon(" + code + ", '" + addWindowTitle + "', '" + addUrl + "', '" + windowsId + "');\">" + iconClass + buttonText + "</a>";

            return button;
        }
        public static string GetAddButtonsEmptytext(string headerTitle, List<string> childrenButtons, string cssClass = "primary", string cssIconClass = "fa-plus")
        {
            // childrenButtons are joined with no separator and no <li> wrapping, so each child
            // must be complete menu content; GetAddDropDownButtons emits dropdown-item anchors in
            // that shape. On right-to-left pages dropdown-menu-right is added. The header title is
            // only the toggle button's native title.
            string finalButton = "<div class='btn-group'>" +
                                    "<button type='button' title='" + headerTitle + "' class='btn btn-label-" + cssClass + "  dropdown-toggle waves-effect' data-bs-toggle='dropdown' data-bs-placement='top' data-bs-custom-class='tooltip-primary' aria-expanded='false' > " +
                                        "<i class=' fa " + cssIconClass + "'>&nbsp;</i>" +
                                    "</button>" +
                                    "<ul class='dropdown-menu " + (CommonHelper.IsRtl ? "dropdown-menu-right" : "") + "\'>"
                                        + string.Join("", childrenButtons) +
                                    "</ul></div>";

            return finalButton;
        }

        public static string GetAddDropDownButtons(string onclickFunction, string buttonText = "")
        {
            // onclickFunction is pasted whole into onclick, so it must be a full call expression
            // including its parentheses. An empty buttonText leaves the item without text.
            return "<a class='dropdown-item waves-effect' onclick=\"" + onclickFunction + "\">" + buttonText + "</a>";
        }

        public static string GetAddButtonEmptytextWithJavaScriptFunctionCall(string jsCallingFunction, string title = "", string bgBtnClass = "", string cssIconClass = "fa-plus", AddButtonTemplate addButtonTemplate = AddButtonTemplate.Single)
        {
            // Unlike GetAddButtonEmptytext, which appends "();", jsCallingFunction is written as a
            // complete expression followed only by ";". bgBtnClass feeds both the btn- class and
            // the tooltip class.
            string buttonClass = addButtonTemplate == AddButtonTemplate.Single ? "class='btn btn-sm btn-" + bgBtnClass + " shadow rounded p-2 mx-2'" :
                                                                                addButtonTemplate == AddButtonTemplate.Head ? "class='btn btn-" + bgBtnClass + " shadow rounded'" :
                                                                                string.Empty;
            string iconClass = addButtonTemplate == AddButtonTemplate.Single ? "<i class=' fa " + cssIconClass + "'>&nbsp;</i>" : string.Empty;
            string button = "<a  data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-" + bgBtnClass + "' title='" + title + "' " + buttonClass + " onclick=\"" + jsCallingFunction + ";\">" + iconClass + "</a>";
            return button;
        }
        /// <summary>
        /// Builds the dropdown menu of row actions (details, edit, delete, print, view... etc.) for a kendo grid row.
        /// Each dictionary describes one action; its links use the kendo template #=codeProperty# of the row,
        /// and optional conditions wrap the action (or the whole menu) in kendo template if blocks.
        /// </summary>
        public static string GetActionButtonDropdown(string codeProperty, List<Dictionary<ActionsKeys, dynamic>> actions, 
            string dropdownButtonIcon = "ti ti-dots-vertical text-primary fw-bold")
        {
            // Each action dictionary contributes at most one <li> to gridActionButtons, in list
            // order. An action whose type matches no case is skipped by the default branch's
            // continue.
            string gridActionButtons = string.Empty;

            foreach (Dictionary<ActionsKeys, dynamic> dic in actions)
            {

                // Values are dynamic, so each read is converted at run time. A missing ActionType
                // becomes default(ActionTypes). A stored value whose type cannot convert to the
                // local's type throws at that assignment.
                ActionTypes actionType = dic.ContainsKey(ActionsKeys.ActionType) ? dic[ActionsKeys.ActionType] : default(ActionTypes);
                string link = dic.ContainsKey(ActionsKeys.LinkURL) ? dic[ActionsKeys.LinkURL] : string.Empty;
                string gridID = dic.ContainsKey(ActionsKeys.GridID) ? dic[ActionsKeys.GridID] : string.Empty;
                // CanRedirectWithoutSwal, like IfCanners below, counts only when stored as a real
                // bool; any other value, such as the string "true", reads as false.
                bool CanDirectRedirect = dic.ContainsKey(ActionsKeys.CanRedirectWithoutSwal) && dic[ActionsKeys.CanRedirectWithoutSwal] is bool ? (bool)dic[ActionsKeys.CanRedirectWithoutSwal] : false;
                string cssClass = dic.ContainsKey(ActionsKeys.GridName) ? dic[ActionsKeys.GridName] : string.Empty;
                string itCancelstatus = dic.ContainsKey(ActionsKeys.ItCanCancelstatus) ? dic[ActionsKeys.ItCanCancelstatus] : string.Empty;
                string codernotcancl = dic.ContainsKey(ActionsKeys.CodernoCancl) ? dic[ActionsKeys.CodernoCancl] : string.Empty;
                // Conditions must hold a string[] whose entries are JavaScript expressions over
                // the row's fields. They are combined with && both per item and for the whole
                // menu.
                string[] rowsCondition = dic.ContainsKey(ActionsKeys.Conditions) ? dic[ActionsKeys.Conditions] : new string[0];

                bool ifCondition = dic.ContainsKey(ActionsKeys.IfCanners) && dic[ActionsKeys.IfCanners] is bool ? (bool)dic[ActionsKeys.IfCanners] : false;

                string custemFun = dic.ContainsKey(ActionsKeys.CustemFun) ? dic[ActionsKeys.CustemFun] : string.Empty;
                string custemLink = dic.ContainsKey(ActionsKeys.CustemLink) ? dic[ActionsKeys.CustemLink] : string.Empty;
                string custemPropertyID = dic.ContainsKey(ActionsKeys.CustemPropertyID) ? dic[ActionsKeys.CustemPropertyID] : string.Empty;
                string custemPropertyName = dic.ContainsKey(ActionsKeys.CustemPropertyName) ? dic[ActionsKeys.CustemPropertyName] : string.Empty;

                string custemJsFunction = dic.ContainsKey(ActionsKeys.CustemJsFunction) ? dic[ActionsKeys.CustemJsFunction] : string.Empty;

                string actionTitle = dic.ContainsKey(ActionsKeys.ActionBtnTitle) ? dic[ActionsKeys.ActionBtnTitle] : string.Empty;
                string propertyValue = dic.ContainsKey(ActionsKeys.PropertyValue) ? dic[ActionsKeys.PropertyValue] : string.Empty;
                string detailsActionLink = dic.ContainsKey(ActionsKeys.ConditionLink) ? dic[ActionsKeys.ConditionLink] : string.Empty;

                // Every case that reaches the code after the switch sets all three values, because
                // the default branch skips the item.
                string detailsActionICon;
                string detailsActionTitle;
                string detailsActionCssClass;
                switch (actionType)
                {
                    case ActionTypes.Details:

                        detailsActionICon = "fa-regular fa-file-lines";
                        detailsActionTitle = string.IsNullOrEmpty(actionTitle) ? CommonRes.Details : actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-info";

                        // When CanRedirectWithoutSwal is set, the link is chosen in this order:
                        // OpenCommonEncryptUrl if any of the custem function, property id or
                        // property name is present; otherwise the custem JS function called with
                        // custemLink; otherwise OpenRedirectWindowCommon with the row key and
                        // LinkURL. Without the flag the item opens a popup titled
                        // CommonRes.Details, whatever ActionBtnTitle says.
                        if (CanDirectRedirect && (!(string.IsNullOrEmpty(custemFun) && string.IsNullOrEmpty(custemPropertyID) && string.IsNullOrEmpty(custemPropertyName))))
                            detailsActionLink = "OpenCommonEncryptUrl('#=" + codeProperty + "#','" + custemFun + "','" + custemPropertyID + "','" + custemPropertyName + "')";

                        else if (CanDirectRedirect && !string.IsNullOrEmpty(custemJsFunction))
                            detailsActionLink = custemJsFunction + "(" + custemLink + ")";
                        else if (CanDirectRedirect)
                            detailsActionLink = "OpenRedirectWindowCommon('#=" + codeProperty + "#','" + link + "')";
                        else
                            detailsActionLink = "OpenSaveWindowCommon('#=" + codeProperty + "#', '" + CommonRes.Details + "', '" + link + "', '" + gridID + "')";

                        break;

                    case ActionTypes.PrintAction:
                        // Print actions set only the icon, title and class. detailsActionLink
                        // keeps whatever ConditionLink supplied, or stays empty.
                        detailsActionICon = "fa-regular fa-print";
                        detailsActionTitle = string.IsNullOrEmpty(actionTitle) ? CommonRes.MsgPrint : actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-info";
                        break;

                    case ActionTypes.Edit:
                        // Edit follows the same link order as Details. The differences are that
                        // the popup title is the resolved detailsActionTitle and that the icon can
                        // be overridden through Iconic.
                        detailsActionICon = dic.ContainsKey(ActionsKeys.Iconic) ? dic[ActionsKeys.Iconic] : "fa-regular fa-pen-to-square";
                        detailsActionTitle = string.IsNullOrEmpty(actionTitle) ? CommonRes.Edit : actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-primary";
                        if (CanDirectRedirect && (!(string.IsNullOrEmpty(custemFun) && string.IsNullOrEmpty(custemPropertyID) && string.IsNullOrEmpty(custemPropertyName))))
                            detailsActionLink = "OpenCommonEncryptUrl('#=" + codeProperty + "#','" + custemFun + "','" + custemPropertyID + "','" + custemPropertyName + "')";

                        else if (CanDirectRedirect && !string.IsNullOrEmpty(custemJsFunction))
                            detailsActionLink = custemJsFunction + "(" + custemLink + ")";
                        else if (CanDirectRedirect)
                            detailsActionLink = "OpenRedirectWindowCommon('#=" + codeProperty + "#','" + link + "')";
                        else
                            detailsActionLink = "OpenSaveWindowCommon('#=" + codeProperty + "#', '" + detailsActionTitle + "', '" + link + "', '" + gridID + "')";

                        break;

                    case ActionTypes.EditWithProperties:
                        detailsActionICon = dic.ContainsKey(ActionsKeys.Iconic) ? dic[ActionsKeys.Iconic] : "fa-solid fa-thumbtack";
                        detailsActionTitle = string.IsNullOrEmpty(actionTitle) ? CommonRes.Edit : actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-primary";
                        // Here custemLink is the unquoted parameter expression in place of the row
                        // key, and there is no custem JS function branch. ifCondition formats as
                        // True or False inside quotes. For example, custemLink "#=Id#" with
                        // IfCanners false gives OpenRedirectWindowCommonMultiParams(#=Id#,
                        // '<url>','False').
                        if (CanDirectRedirect && (!(string.IsNullOrEmpty(custemFun) && string.IsNullOrEmpty(custemPropertyID) && string.IsNullOrEmpty(custemPropertyName))))
                        {
                            detailsActionLink = string.Format("OpenCommonEncryptUrlMultiParams({0}, '{1}', '{2}', '{3}','{4}')",
                             custemLink, custemFun, custemPropertyID, custemPropertyName,ifCondition);
                        }
                        else if (CanDirectRedirect)
                        {
                            detailsActionLink = string.Format("OpenRedirectWindowCommonMultiParams({0}, '{1}','{2}')", custemLink, link, ifCondition);
                        }
                        else
                        {
                            detailsActionLink = "OpenSaveWindowCommonWithParams(" + custemLink + ", '" + detailsActionTitle + "', '" + link + "', '" + gridID + "')";
                        }
                        break;

                    // confirm action link for generic delete
                    case ActionTypes.Delete:
                        detailsActionICon = "fa fa-trash-o";
                        detailsActionTitle = string.IsNullOrEmpty(actionTitle) ? CommonRes.Delete : actionTitle;
                        detailsActionCssClass = "text-danger";
                        // The prompt is always ValidationMessageRes.DeleteMessage, and the class
                        // is always text-danger whatever CssClass holds. ActionBtnTitle changes
                        // only the label. The row key is quoted, and the value stored under
                        // GridName becomes ConfirmActionSwal's last argument.
                        detailsActionLink = string.Format("ConfirmActionSwal('#={0}#', '{1}', '{2}', '{3}', '{4}', '{5}')",
                        codeProperty, ValidationMessageRes.Information, ValidationMessageRes.DeleteMessage, CommonHelper.IsRtl, link, cssClass);

                        break;

                    case ActionTypes.FlagAction:
                        detailsActionICon = dic.ContainsKey(ActionsKeys.Iconic) ? dic[ActionsKeys.Iconic] : "fa-solid fa-check";
                        detailsActionTitle = actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-sandstone";

                        // FlagAction reuses ConfirmActionSwal, but the confirmation text comes
                        // from PropertyValue. With no ActionBtnTitle the label is empty, because
                        // there is no resource fallback.
                        detailsActionLink = string.Format("ConfirmActionSwal('#={0}#', '{1}', '{2}', '{3}', '{4}', '{5}')",
                        codeProperty, ValidationMessageRes.Information, propertyValue, CommonHelper.IsRtl, link, cssClass);

                        break;

                    case ActionTypes.MultiParamsFlagAction:
                        detailsActionICon = dic.ContainsKey(ActionsKeys.Iconic) ? dic[ActionsKeys.Iconic] : "fa-solid fa-check";
                        detailsActionTitle = actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-sandstone";
                        // Same as FlagAction except that the first argument is the unquoted
                        // custemLink expression and the client function is
                        // ConfirmActionMultiParamsSwal.
                        detailsActionLink = string.Format("ConfirmActionMultiParamsSwal({0}, '{1}', '{2}', '{3}', '{4}', '{5}')",
                        custemLink, ValidationMessageRes.Information, propertyValue, CommonHelper.IsRtl, link, cssClass);

                        break;

                    case ActionTypes.View:

                        detailsActionICon = dic.ContainsKey(ActionsKeys.Iconic) ? dic[ActionsKeys.Iconic] : "fa-solid fa-thumbtack";
                        detailsActionTitle = string.IsNullOrEmpty(actionTitle) ? CommonRes.ViewLabel : actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-Muted-blue";
                        // View has no custem JS function branch. With CanRedirectWithoutSwal it
                        // chooses the encrypted URL or a plain redirect; otherwise it opens a
                        // popup titled with the resolved view title.
                        if (CanDirectRedirect && (!(string.IsNullOrEmpty(custemFun) && string.IsNullOrEmpty(custemPropertyID) && string.IsNullOrEmpty(custemPropertyName))))
                            detailsActionLink = "OpenCommonEncryptUrl('#=" + codeProperty + "#','" + custemFun + "','" + custemPropertyID + "','" + custemPropertyName + "')";

                        else if (CanDirectRedirect)
                            detailsActionLink = "OpenRedirectWindowCommon('#=" + codeProperty + "#','" + link + "')";
                        else
                            detailsActionLink = "OpenSaveWindowCommon('#=" + codeProperty + "#', '" + detailsActionTitle + "', '" + link + "', '" + gridID + "')";

                        break;

                    case ActionTypes.DeleteMessage:
                        detailsActionICon = "fa fa-trash-o";
                        detailsActionTitle = CommonRes.Delete;
                        detailsActionCssClass = "text-danger";
                        // DeleteMessage ignores ActionBtnTitle and CssClass and passes no row key;
                        // DeleteAlertCustem receives the browser event instead. An empty
                        // PropertyValue becomes the standard delete message.
                        propertyValue = string.IsNullOrEmpty(propertyValue) ? ValidationMessageRes.DeleteMessage : propertyValue;
                        detailsActionLink = string.Format("DeleteAlertCustem(event,'{0}', '{1}', '{2}','{3}')",
                              ValidationMessageRes.Information, propertyValue, CommonHelper.IsRtl, cssClass);

                        break;
                    case ActionTypes.ViewProperties:
                        detailsActionICon = dic.ContainsKey(ActionsKeys.Iconic) ? dic[ActionsKeys.Iconic] : "fa-solid fa-thumbtack";
                        detailsActionTitle = string.IsNullOrEmpty(actionTitle) ? CommonRes.ViewLabel : actionTitle;
                        detailsActionCssClass = dic.ContainsKey(ActionsKeys.CssClass) ? dic[ActionsKeys.CssClass] : "text-Muted-blue";
                        // ViewProperties always builds custemJsFunction(custemLink), whatever
                        // CanRedirectWithoutSwal holds.
                        detailsActionLink = custemJsFunction + "(" + custemLink + ")";
                        break;

                    default:
                        continue;
                }

                // With Conditions and at least one of CodernoCancl or ItCanCancelstatus empty, the
                // item is wrapped in a Kendo if block, e.g. ["IsActive","!IsLocked"] gives
                // #if(IsActive&&!IsLocked){#<li>...</li>#}#. With no Conditions but either string
                // set, CodernoCancl is written before the <li> and ItCanCancelstatus after it, as
                // raw template text. Every other combination, including Conditions plus both
                // strings set, emits the bare <li>.
                if (rowsCondition.Length > 0 && (string.IsNullOrEmpty(codernotcancl) || string.IsNullOrEmpty(itCancelstatus)))
                {
                    string conditionsFull = string.Join("&&", rowsCondition);
                    string testIfcondition = "#if(" + conditionsFull + "){#";
                    string endSmeetIfConditions = "#}#";
                    gridActionButtons += testIfcondition + "<li><a class='dropdown-item waves-effect cursor-pointer' onclick=\"" + detailsActionLink + "\"><i class='" + detailsActionICon + " " + detailsActionCssClass + " me-1'></i> " + detailsActionTitle + "</a></li>" + endSmeetIfConditions;
                }
                else if (rowsCondition.Length == 0 && (!string.IsNullOrEmpty(codernotcancl) || !string.IsNullOrEmpty(itCancelstatus)))
                    gridActionButtons += codernotcancl + "<li><a class='dropdown-item waves-effect cursor-pointer' onclick=\"" + detailsActionLink + "\"><i class='" + detailsActionICon + " " + detailsActionCssClass + " me-1'></i> " + detailsActionTitle + "</a></li>" + itCancelstatus;
                else
                    gridActionButtons += "<li><a class='dropdown-item waves-effect cursor-pointer' onclick=\"" + detailsActionLink + "\"><i class='" + detailsActionICon + " " + detailsActionCssClass + " me-1'></i> " + detailsActionTitle + "</a></li>";

            }
            // Gathers every Conditions array from all actions, so the whole dropdown is also
            // wrapped in one if over all of them. With action A holding ["a"] and B holding ["b"],
            // the menu renders only on rows where a&&b holds. The query is lazy and runs again for
            // the Join and for each Any call.
            IEnumerable<string> filteredConditions = actions
            .SelectMany(p => p)
            .Where(p => p.Key == ActionsKeys.Conditions)
            .SelectMany(p => (string[])p.Value);
            string allConditionsFull = string.Join("&&", filteredConditions);

            string testAllConditions = filteredConditions.Any()
                                      ? "#if(" + allConditionsFull + "){#"
                                      : string.Empty;

            string endSmeetAllConditions = filteredConditions.Any()
                                          ? "#}#"
                                          : string.Empty;

            // The toggle is an anchor with data-bs-toggle='dropdown'. dropdownButtonIcon sets its
            // icon classes, and the collected items fill the dropdown-menu-end list.
            string dropdownButton =

            testAllConditions +
                   " <div style='display: initial;'>" +
                   "<div class=''>" +
                        "<a class='mt-0 mb-1 dropdown-toggle hide-arrow waves-effect waves-light' data-bs-toggle='dropdown' aria-expanded='false'><i" +
                          " class='" + dropdownButtonIcon + "'></i></a>" +
                          "<ul class='dropdown-menu dropdown-menu-end'>" + gridActionButtons + "</ul>" +
                    "</div>" +
                   "</div> "
                   + endSmeetAllConditions;

            return dropdownButton;
        }

        public static string GetDeleteButtonNew(string codeProperty, string deleteUrl, string gridId, string anchorCssClass = "dropdown-item waves-effect", string anchorIconCssClass = "text-danger fa fa-trash-o", string buttonText = "", string confirmMessage = "")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Delete : buttonText;
            confirmMessage = string.IsNullOrEmpty(confirmMessage) ? ValidationMessageRes.DeleteMessage : confirmMessage;

            // Dropdown-item version of GetDeleteButton. It is wrapped in <li>, always calls
            // ConfirmActionSwal with the row key unquoted, and places the text inside the anchor
            // after the icon.
            string button = string.Format("<li><a class='{0}' onclick=\"ConfirmActionSwal(#={1}#, '{2}', '{3}', '{4}', '{5}', '{6}')\"><i class='{7}'>&nbsp;</i> {8}</a></li>",
                anchorCssClass, codeProperty, ValidationMessageRes.Information, confirmMessage, CommonHelper.IsRtl, deleteUrl, gridId, anchorIconCssClass, buttonText);

            return button;
        }

        ///<summary>
        /// Generate save button all crud screen save button also details
        ///</summary>
        ///<param name="tooltipText">the tooltip text shown on hover</param>
        ///<param name="actionBtn">the javascript function called on click</param>
        public static string GetSaveButton(string tooltipText = null, string actionBtn = null, string idAttribute = null)
        {
            // Blank or whitespace-only arguments fall back to CommonRes.Save, a Save() call and
            // id='btnSave'. idAttribute is a whole attribute, not a bare id, so callers pass
            // id='x' rather than x.
            tooltipText = string.IsNullOrWhiteSpace(tooltipText) ? CommonRes.Save : tooltipText;
            actionBtn = string.IsNullOrWhiteSpace(actionBtn) ? "Save" :
                        actionBtn;
            idAttribute = string.IsNullOrWhiteSpace(idAttribute) ? "id='btnSave'" : idAttribute;
            // actionBtn becomes javascript: name(); in the href, so it names a function that is
            // called with no arguments.
            return "<a " + idAttribute + " class='btn btn-sm btn-post btn-primary  shadow rounded  mx-1' href='javascript: " + actionBtn +
                "();' data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-primary' title='" + tooltipText +
                "'><i class='fa fa-check px-1 pt-1'></i></a>";
        }

        ///<summary>
        /// Generate action buttons all crud screen save button also details
        ///</summary>
        ///<param name="tooltipText">the tooltip text shown on hover</param>
        ///<param name="actionBtn">the javascript function called on click</param>
        ///<param name="btnCssClass">the button css class</param>
        ///<param name="btnIcon">the button icon class</param>>
        ///<param name="isVisible">whether the button is rendered</param>>
        public static string GetActionButton(string tooltipText = null, string actionBtn = null, string btnCssClass = null, string btnIcon = null, bool isVisible = false, string id = null)
        {
            // isVisible defaults to false, so a call that omits it returns an empty string;
            // visible buttons need true passed explicitly.
            if (isVisible == false)
            {
                return string.Empty;
            }
            tooltipText = string.IsNullOrWhiteSpace(tooltipText) ? CommonRes.Save : tooltipText;
            actionBtn = string.IsNullOrWhiteSpace(actionBtn) ? "Save" :
                        actionBtn;
            // btnCssClass also yields the tooltip class by replacing btn- with tooltip-, so
            // "btn-danger" gives tooltip-danger. Every btn- inside a multi-class value is
            // replaced.
            btnCssClass = string.IsNullOrWhiteSpace(btnCssClass) ? "btn-primary" : btnCssClass;
            btnIcon = string.IsNullOrWhiteSpace(btnIcon) ? "fa-check" : btnIcon;
            // The id is HTML-encoded and wrapped into a full id='...' attribute. A blank id adds
            // no attribute at all.
            id = string.IsNullOrWhiteSpace(id) ? string.Empty : "id='"+ System.Net.WebUtility.HtmlEncode(id) + "'";

            return "<a "+ id + " class='btn btn-sm btn-post " + btnCssClass + " shadow rounded  mx-1' href='javascript: " + actionBtn +
                "();' data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='" + btnCssClass.Replace("btn-", "tooltip-") + "' title='" + tooltipText +
                "'><i class='fa " + btnIcon + " px-1 pt-1'></i></a>";
        }

        ///<summary>
        /// Generate close button all crud screen close button that close the current page
        ///</summary>
        ///<param name="tooltipText">the tooltip text shown on hover</param>
        ///<param name="actionBtn">the javascript function called on click</param>
        public static string GetCloseButton(string tooltipText = null, string actionBtn = null)
        {
            // Blank arguments fall back to CommonRes.Cancel for the tooltip and to a no-argument
            // Close() call.
            tooltipText = string.IsNullOrWhiteSpace(tooltipText) ? CommonRes.Cancel : tooltipText;
            actionBtn = string.IsNullOrWhiteSpace(actionBtn) ? "Close" :
                        actionBtn;
            return "<a class='btn btn-sm btn-secondary shadow rounded mx-1' href='javascript: " + actionBtn +
                 "();' data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-secondary' title='" + tooltipText +
                 "'><i class='fa fa-times px-1 pt-1'></i></a>";
        }

        ///<summary>
        /// Generate save and close buttons all crud screen save and close button that close the current page
        ///</summary>
        ///<param name="canSave">whether the save button is shown</param>
        ///<param name="canCancel">Do i can cancel the action</param>
        ///<param name="saveTooltipText">the save button text</param>
        ///<param name="closeTooltipText">the close button text</param>
        ///<param name="actionSaveBtn">the javascript function called by the save button</param>
        ///<param name="actionCloseBtn">the javascript function called by the close button</param>
        public static string GetActionButtons(bool canSave, bool canCancel = true, string saveTooltipText = null, string closeTooltipText = null,
            string actionSaveBtn = null, string actionCloseBtn = null,string id = null)
        {
            // Save comes before Close inside a centred, top-bordered div. Each button is skipped
            // when its flag is false, so both false still yields the empty div.
            string openDiv = "<div class='text-center border-top py-2'> ";
            string closeDiv = "</div> ";

            string saveButton = string.Empty;
            string closeButton = string.Empty;
            // A blank id leaves idValue empty, which GetSaveButton treats as blank and replaces
            // with id='btnSave'. Otherwise the encoded id='...' attribute is passed through whole.
            string idValue = string.IsNullOrWhiteSpace(id) ?  string.Empty : "id='" + System.Net.WebUtility.HtmlEncode(id) + "'";

            if (canCancel)
                closeButton = GetCloseButton(closeTooltipText, actionCloseBtn);
            if (canSave)
                saveButton = GetSaveButton(saveTooltipText, actionSaveBtn, idValue);

            return openDiv + saveButton + closeButton + closeDiv;
        }

        public static string GetActionButtons(string[] otherButtons, bool showCloseButton = true, string closeTooltipText = null, string actionCloseBtn = null)
        {
            string openDiv = "<div class='text-center border-top py-2'> ";
            string closeDiv = "</div> ";

            // otherButtons are concatenated in order before the close button. A null array makes
            // string.Join throw ArgumentNullException.
            var customButtons = string.Join("", otherButtons);
            string closeButton = showCloseButton ? GetCloseButton(closeTooltipText, actionCloseBtn) : string.Empty;

            return openDiv + customButtons + closeButton + closeDiv;
        }


        public static string GetGridButtonsStyle()
        {
            // Returns inline style text, without the style attribute itself, that centres a cell's
            // buttons as a block.
            return "display: block;text-align: center;";
        }

        ///<summary>
        /// Used for generate the search button in need for partial view. (the default search button is in the _ListGrid.cshtml)
        ///</summary>
        ///<param name="tooltipText">the tooltip text shown on hover</param>
        ///<param name="actionBtn">the javascript function called on click</param>
        public static string GetSearchButton(string tooltipText = null, string actionBtn = null, string icon = null, string btnCssClass = null)
        {
            // Blank arguments fall back to CommonRes.Search, a no-argument btnSearch() call, the
            // fa-search icon and the bg-info background.
            tooltipText = string.IsNullOrWhiteSpace(tooltipText) ? CommonRes.Search : tooltipText;
            actionBtn = string.IsNullOrWhiteSpace(actionBtn) ? "btnSearch" : actionBtn;
            icon = string.IsNullOrWhiteSpace(icon) ? "fa-search" : icon;
            btnCssClass = string.IsNullOrWhiteSpace(btnCssClass) ? "bg-info" : btnCssClass;

            return "<a class='btn btn-sm  shadow rounded " + btnCssClass + " ' href='javascript: " + actionBtn +
                "();' data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-secondary' title='" + tooltipText +
                "' style=''><i class='fa " + icon + " px-2 pt-1 text-white '></i></a>";
        }

        ///<summary>
        ///Generate the search button of the selected grid.
        ///</summary>
        ///<param name="gridName">the selected grid name.</param>
        public static string GetSearchButtonCommon(string gridName, string formId = null)
        {
            // Unlike GetSearchButton, btnSearch receives the grid name and form id as
            // double-quoted strings, escaped in C# so they sit inside the single-quoted href. A
            // blank formId becomes frmSearch.
            formId = string.IsNullOrWhiteSpace(formId) ? "frmSearch" : formId;
            return "<a class='btn btn-sm  shadow rounded bg-info ' href='javascript: btnSearch(\"" + gridName + "\", \"" + formId + "\");' data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-secondary' title='" + CommonRes.Search +
                "' style=''><i class='fa fa-search px-2 pt-1 text-white '></i></a>";
        }

        public static string GetDeleteButtonSprit(string codeProperty, string deleteUrl, string gridId, bool isCodeIsDigit = true, string anchorCssClass = "waves-effect", string anchorIconCssClass = "text-danger fa fa-trash-o", string buttonText = "", string confirmMessage = "")
        {
            buttonText = string.IsNullOrEmpty(buttonText) ? CommonRes.Delete : buttonText;
            confirmMessage = string.IsNullOrEmpty(confirmMessage) ? ValidationMessageRes.DeleteMessage : confirmMessage;
            // cotes decides how the row key appears in JS. true leaves #=Id# bare for numeric
            // keys; false gives '#=Id#' for string keys. buttonText shows only as the tooltip,
            // because the anchor body is just the icon.
            string cotes = isCodeIsDigit ? "" : "'";
            string button = string.Format("<a class='{0}  btn badge' data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-danger' title='{1}'  onclick=\"ConfirmActionSwal({2}#={3}#{4}, '{5}', '{6}', '{7}', '{8}', '{9}')\"><i class='{10}'>&nbsp;</i></a>",
                anchorCssClass, buttonText, cotes, codeProperty, cotes, ValidationMessageRes.Information, confirmMessage, CommonHelper.IsRtl, deleteUrl, gridId, anchorIconCssClass);
            return button;
        }

        public static string GetKendoGridColumnYesNoAnd(params string[] properties)
        {
            // Joins the expressions with && into one Kendo if/else. ["IsActive","IsApproved"]
            // gives #if(IsActive&&IsApproved){#...Yes...#}else{#...No...#}#, with Yes on a green
            // badge and No on a red one.
            string expressions = string.Join("&&", properties);
            return "#if(" + expressions + "){#<div class='badge rounded bg-label-success px-4'> " + CommonRes.Yes + "</div>#}else{#<div class='badge rounded bg-label-danger px-5'> " + CommonRes.No + "</div>#}#";
        }

        public static string GetKendoGridColumnYesNoOr(params string[] properties)
        {
            // Same as the And variant but joined with ||, so any single true expression shows Yes.
            string expressions = string.Join("||", properties);
            return "#if(" + expressions + "){#<div class='badge rounded bg-label-success px-4'> " + CommonRes.Yes + "</div>#}else{#<div class='badge rounded bg-label-danger px-5'> " + CommonRes.No + "</div>#}#";
        }

        public static string GetKendoGridColumnYesNoMultiCases(string[] checkTemplates, string[] labels)
        {
            // checkTemplates and labels pair up by index, so arrays of different lengths return an
            // empty string.
            if (checkTemplates.Length != labels.Length)
                return string.Empty;

            string expressions = "";
            // The first entry opens the if, middle entries add else-if branches, and the last
            // entry becomes the plain else, so only the last entry's label is used, not its check.
            // With checks A, B, C and labels X, Y, Z, X shows when A holds, Y when B holds, and Z
            // otherwise. Only the final label is red.
            for (int i = 0; i < checkTemplates.Length; i++)
            {
                if (i == 0)
                {
                    expressions += "#if(" + checkTemplates[i] + "){#<div class='badge rounded bg-label-success px-4'> " + labels[i] + "</div>#} ";
                }
                else if (i == checkTemplates.Length - 1)
                {
                    expressions += "  else{# <div class='badge rounded bg-label-danger px-5'> " + labels[i] + "</div>#}# ";
                }
                else
                {
                    expressions += "  else if(" + checkTemplates[i] + "){#<div class='badge rounded bg-label-success px-4'> " + labels[i] + "</div>#} ";
                }
            }
            return expressions;
        }

        public static string GenerateFormActionButtons(List<Dictionary<ActionsButtonKeys, dynamic>> actions)
        {
            string openDiv = "<div class='text-center border-top py-2'>";
            string closeDiv = "</div>";

            string gridActionButtons = string.Empty;

            // Each dictionary picks a builder by its ButtonAction value, compared at run time with
            // "Save", "Close" or "Back". Entries without that key, or with any other value, add
            // nothing, and buttons appear in list order.
            foreach (Dictionary<ActionsButtonKeys, dynamic> dic in actions)
            {
                if (dic.ContainsKey(ActionsButtonKeys.ButtonAction) && dic[ActionsButtonKeys.ButtonAction] == "Save")
                {
                    // Defaults for missing keys are SaveWindowCommon, frmSave, empty window, grid
                    // and file names, and true for IsExtraValidationValid. That true differs from
                    // GenerateSaveButton's own parameter default of false.
                    gridActionButtons += GenerateSaveButton(
                        tooltipText: dic.ContainsKey(ActionsButtonKeys.TooltipText) ? dic[ActionsButtonKeys.TooltipText] : null,
                        actionBtn: dic.ContainsKey(ActionsButtonKeys.ActionBtn) ? dic[ActionsButtonKeys.ActionBtn] : "SaveWindowCommon",
                        formId: dic.ContainsKey(ActionsButtonKeys.FormId) ? dic[ActionsButtonKeys.FormId] : "frmSave",
                        windowId: dic.ContainsKey(ActionsButtonKeys.WindowId) ? dic[ActionsButtonKeys.WindowId] : string.Empty,
                        gridId: dic.ContainsKey(ActionsButtonKeys.GridId) ? dic[ActionsButtonKeys.GridId] : string.Empty,
                        isExtraValidationValid: dic.ContainsKey(ActionsButtonKeys.IsExtraValidationValid) ? dic[ActionsButtonKeys.IsExtraValidationValid] : true,
                        fileName: dic.ContainsKey(ActionsButtonKeys.FileName) ? dic[ActionsButtonKeys.FileName] : string.Empty
                    );
                }
                else if (dic.ContainsKey(ActionsButtonKeys.ButtonAction) && dic[ActionsButtonKeys.ButtonAction] == "Close")
                {
                    // A missing ActionBtn defaults to CloseSaveWindowCommon, which is called with
                    // the window id.
                    gridActionButtons += GenerateCloseButton(
                        tooltipText: dic.ContainsKey(ActionsButtonKeys.TooltipText) ? dic[ActionsButtonKeys.TooltipText] : null,
                        actionBtn: dic.ContainsKey(ActionsButtonKeys.ActionBtn) ? dic[ActionsButtonKeys.ActionBtn] : "CloseSaveWindowCommon",
                        windowId: dic.ContainsKey(ActionsButtonKeys.WindowId) ? dic[ActionsButtonKeys.WindowId] : string.Empty
                    );
                }
                else if (dic.ContainsKey(ActionsButtonKeys.ButtonAction) && dic[ActionsButtonKeys.ButtonAction] == "Back")
                {
                    // Without a BackUrl key the empty string passed here makes GenerateBackButton
                    // fall back to history.back().
                    gridActionButtons += GenerateBackButton(
                        tooltipText: dic.ContainsKey(ActionsButtonKeys.TooltipText) ? dic[ActionsButtonKeys.TooltipText] : null,
                        backUrl: dic.ContainsKey(ActionsButtonKeys.BackUrl) ? dic[ActionsButtonKeys.BackUrl] : string.Empty
                    );
                }
            }

            return openDiv + gridActionButtons + closeDiv;
        }

        public static string GenerateSaveButton(string tooltipText = null, string actionBtn = null, string formId = null, string windowId = null, string gridId = null, bool isExtraValidationValid = false, string fileName = null)
        {
            // Only the tooltip has a fallback. actionBtn, formId and the other values are written
            // as given, so direct callers must supply the function name.
            tooltipText = string.IsNullOrWhiteSpace(tooltipText) ? CommonRes.Save : tooltipText;

            // The bool becomes a lowercase JS literal, so the defaults used by
            // GenerateFormActionButtons give SaveWindowCommon('frmSave', '', '', true, '').
            return "<a class='btn btn-sm btn-primary shadow rounded mx-1 px-4' href=\"javascript: " + actionBtn + "(\'" + formId + "\', \'" + windowId + "\', \'" + gridId + "\', " + isExtraValidationValid.ToString().ToLower() +
            ", \'" + fileName + "\');\" data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-primary' title='" + tooltipText + "\'><i class='ace-icon fa fa-check'></i></a>";
        }

        public static string GenerateCloseButton(string tooltipText = null, string actionBtn = null, string windowId = null)
        {
            // The tooltip defaults to CommonRes.Cancel. actionBtn has no default here, and it
            // receives the window id as its only quoted argument.
            tooltipText = string.IsNullOrWhiteSpace(tooltipText) ? CommonRes.Cancel : tooltipText;

            return "<a class='btn btn-sm btn shadow rounded mx-1 px-4' href=\"javascript: " + actionBtn + "(\'" + windowId + "\');\" data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-secondary' title='" + tooltipText + "\'><i class='ace-icon fa fa-times'></i></a>";
        }
        public static string GenerateBackButton(string tooltipText = null, string backUrl = null)
        {
            tooltipText = string.IsNullOrWhiteSpace(tooltipText) ? CommonRes.Back : tooltipText;
            // A blank backUrl becomes a javascript:history.back() href that returns to the
            // previous page; a given URL is used as a plain link.
            backUrl = string.IsNullOrWhiteSpace(backUrl) ? "javascript:history.back();" : backUrl;
            return "<a class='btn btn-sm btn shadow rounded mx-1 px-4' href=\"" + backUrl + "\" data-bs-toggle='tooltip' data-bs-placement='top' data-bs-custom-class='tooltip-secondary' title='" + tooltipText + "\'><i class='fa fa-exchange'></i> </a>";
        }
        /// <summary>
        /// the type of the add button type (single/header/child)
        /// </summary>
        public enum AddButtonTemplate
        {
            /// <summary>
            /// Explicit values start at 1, so default(AddButtonTemplate) is 0 and matches no name.
            /// The builders treat any value other than Single or Head like Child, giving no class
            /// attribute and no icon.
            /// </summary>
            Single = 1,
            Head = 2,
            Child = 3
        }

    }
}
