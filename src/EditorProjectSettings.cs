/*
 * Asset holding the editor's shader configuration and the default locale identifier.
 */
using UnityEngine;


public class EditorProjectSettings : ScriptableObject {
	public ShaderTypeProject currentShaderConf;

    public string defaultLocale = "french";

}
