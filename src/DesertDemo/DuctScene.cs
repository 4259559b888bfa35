/*
 * Places a broken gate model, a greetings quad set relative to it, and two parallel rows of
 * box-shaped duct pieces, all configured from tunables in Load. After loading, Demo calls
 * SetGatePositionY to set the gate on the terrain; the greets quad is shifted by the same amount
 * so it keeps its offset. Draw reuses one duct mesh, moving it to each stored position before
 * rendering it. Update does nothing.
 */
using System.Collections.Generic;
using System.Text;
using MuffinSpace;
using OpenTK;
using OpenTK.Input;
using OpenTK.Graphics.OpenGL;

namespace DesertDemo
{
    public class DuctScene
    {
        private DrawableMesh gate;
        private DrawableMesh aquaduct;
        private DrawableMesh greets;

        private float roadWidth;
        private List<Vector3> ducts;

        public void Load(AssetManager ass, TunableManager tm)
        {
            Logger.LogInfo("Loading duct scene");

            Vector3 ductDims = tm.GetVec3("duct.piece_dimensions");
            aquaduct = ass.CreateMesh("duct", MeshDataGenerator.CreateCubeMesh(ductDims), tm.GetString("duct.material"), ass.GetShaderProgram("texturedobjmesh"), Vector3.Zero);
            aquaduct.Transform.Scale = new Vector3(tm.GetFloat("duct.pieces_scale"));

            gate = ass.GetMesh("gate", "gate_broken.obj", "gate_broken", ass.GetShaderProgram("texturedobjmesh"), tm.GetVec3("duct.gate_position"));
            gate.Transform.Scale = tm.GetVec3("duct.gate_scale");

            // The greets position is computed from the gate position, so the gate has to be
            // created first.
            greets = ass.CreateMesh("greets", MeshDataGenerator.CreateQuadMesh(), tm.GetString("duct.greet_material"), ass.GetShaderProgram(tm.GetString("duct.greet_shader")), GetGatePosition() + tm.GetVec3("duct.greet_position"));
            greets.Transform.Scale = tm.GetVec3("duct.greet_scale");
            greets.Transform.SetRotationDegrees(tm.GetFloat("duct.greet_rotation"));

            int pieceAmount = tm.GetInt("duct.pieces_amount");
            float ductSpacing = tm.GetFloat("duct.pieces_spacing");
            Vector3 ductStartPos = tm.GetVec3("duct.pieces_start_pos");
            Vector3 ductDirection = tm.GetVec3("duct.pieces_direction").Normalized();
            roadWidth = tm.GetFloat("duct.road_width");

            // The list holds pieceAmount positions per row, 2 × pieceAmount in all. The second row
            // is offset by roadWidth along world X, whatever the piece direction is. Example: 3
            // pieces, spacing 10, direction +Z, start at the origin and road width 8 give Z 0, 10,
            // 20 at X 0, then the same at X 8.
            ducts = new List<Vector3>(pieceAmount);
            for (int i = 0; i < pieceAmount; i++)
            {
                ducts.Add(ductStartPos + ductDirection * ductSpacing * i);
            }

            ductStartPos += Vector3.UnitX * roadWidth;
            for (int i = 0; i < pieceAmount; i++)
            {
                ducts.Add(ductStartPos + ductDirection * ductSpacing * i);
            }


            Logger.LogInfo("Duct scene loaded");
        }
        
        public void Update(SyncSystem syncer)
        {

        }

        public Vector3 GetGatePosition()
        {
            return gate.Transform.Translation.Xyz;
        }

        public void SetGatePositionY(float ypos)
        {
            var pos = GetGatePosition();
            gate.Transform.Translation = new Vector4(pos.X, ypos, pos.Z, 1.0f);

            // Moving the greets by the same delta keeps its offset from the gate. Example: if the
            // gate goes from Y 0 to 12.5, the greets go from 3 to 15.5.
            greets.Transform.Translation.Y += ypos - pos.Y;
        }

        public void Draw(Renderer renderer)
        {
            // One shared mesh is moved to each position in turn, so its translation ends at the
            // last piece.
            foreach (var pos in ducts)
            {
                aquaduct.Transform.Translation = new Vector4(pos, 1);
                renderer.RenderObject(aquaduct);
            }
            renderer.RenderObject(gate);
            renderer.RenderObject(greets);
        }
    }
}
