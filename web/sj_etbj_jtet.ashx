<%@ WebHandler Language="C#" Class="AppEtbj.ActionHandler" %>
