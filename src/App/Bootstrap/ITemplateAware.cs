namespace App.Bootstrap;

/// <summary>
/// The template context handed to the client generator. The generator passes it on without
/// calling a member.
/// </summary>
internal interface ITemplateAware
{
}
