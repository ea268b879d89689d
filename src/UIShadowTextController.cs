/*
 * Keeps a text mesh and its shadow mesh showing the same string and scales them together, while
 * colour is applied to the main text only.
 */
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// テキストとその影をControlする
/// </summary>
[ExecuteInEditMode]
public class UIShadowTextController : MonoBehaviour
{
  public GameObject textObject ;
  private tk2dTextMesh textMesh;
  public GameObject shadowObject;
  private tk2dTextMesh shadowMesh;
  private string text = string.Empty;
  private Color _color = Color.white;
  private Vector3 textDefScale = Vector3.one;
  private Vector3 shadowDefScale = Vector3.one;

  private Vector3 scale = Vector3.one;

  public string Text{
    get{ return this.text; }
    set{ SetText(value); }
  }

  public Color color{
    set{SetColor(value);}
    get{return this._color; }
  }

  /// <summary>
  /// Each mesh's starting scale is captured once so that Scale can multiply it; with
  /// ExecuteInEditMode this also runs in the editor.
  /// </summary>
  void Awake(){
    if(textMesh == null && textObject != null ){
      textMesh = textObject.GetComponent<tk2dTextMesh>(); 
      textDefScale = textMesh.scale;
    }
    if(shadowMesh == null && shadowObject != null ){
      shadowMesh = shadowObject.GetComponent<tk2dTextMesh>(); 
      shadowDefScale = shadowMesh.scale;
    }
  }

  public Vector3 Scale{
    set{
      // Scale multiplies each mesh's starting scale per axis. Example: a starting scale of (0.5,
      // 0.5, 1) with Scale (2, 2, 1) gives (1, 1, 1).
      if(value == scale){
        return; 
      }
      scale = value;

      if(this.textMesh != null){
        textMesh.scale = new Vector3(textDefScale.x * scale.x , textDefScale.y * scale.y , textDefScale.z * scale.z );
        textMesh.Commit();
      }
      if(this.shadowMesh != null){
        shadowMesh.scale = new Vector3(shadowDefScale.x * scale.x , shadowDefScale.y * scale.y , shadowDefScale.z * scale.z );
        shadowMesh.Commit();
      }
    }

    get{
      return scale;
    }
  }
  private void SetText(string text)
  {
    // Unchanged text is skipped, and each mesh is committed only when its own text differs, which
    // avoids needless rebuilds.
    if (this.text == text) { return; }
    
    this.text = text;
    
    if (this.textMesh != null && this.textMesh.text != text ){
      this.textMesh.text = text;
      this.textMesh.Commit();
    }
    if (this.shadowMesh != null && this.shadowMesh.text != text ){
      this.shadowMesh.text = text;
      this.shadowMesh.Commit();
    }
  }

  private void SetColor(Color col )
  {

    if (this._color == col) { return; }
    
    this._color = col;
    
    // The shadow mesh is not recoloured, so it keeps its own colour.
    if (this.textMesh != null && this.textMesh.color != col ){
      this.textMesh.color = col;
      this.textMesh.Commit();
    }

  }

}
