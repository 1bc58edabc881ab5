/*
 * Runs the in-race scene of a racing game: it builds a heightmap terrain, draws cars with spinning
 * wheels, scenery models, distance-faded tree billboards and a 2D HUD, and each update moves the
 * cars, steps physics, animates score gains, places a chase camera and drives 3D audio. The
 * constructor starts a background thread that loads the terrain and raises terrainReady when
 * finished, and addModels, Draw, Update and setActive all read that terrain. Update writes
 * cameraPosition, lookPosition and viewMatrix, which Draw then reads. Inside Draw,
 * drawDrawableObjects fills tempModels and tempSprites, and drawModels and drawSprites read them
 * later in the same frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Objectlibrary;
using System.Xml;
using System.Threading;

namespace FenroRix
{
    /// <summary>
    /// The graphics, Content, sounds, cars, spriteBatch and spriteFont members used throughout come
    /// from GameView.
    /// </summary>
    class RacingGameView : GameView
    {
        //stuff related to terrain rendering
        public Terrain terrain;
        /// <summary>
        /// Filled once by createTerrainBuffers on the terrain thread, then bound again on every
        /// pass of drawTerrain.
        /// </summary>
        VertexBuffer terrainVertexBuffer;
        IndexBuffer terrainIndexBuffer;
        VertexDeclaration terrainVertexDeclaration;

        /// <summary>
        /// Receives the terrain, every car and every active model. After each step its
        /// activePhysicsList replaces activeModels.
        /// </summary>
        public Physics physics;
        //The passive model list contains terrain-related models (trees, etc.)
        List<GameModel> passiveModels;
        /// <summary>
        /// Holds the caller's list plus the barrels for the XML nodes. Update later swaps it for
        /// the physics list.
        /// </summary>
        List<GameModel> activeModels;
        

        /// <summary>
        /// Created in loadContent and shared by every billboard quad. Each quad sets its own
        /// texture and alpha just before it is drawn.
        /// </summary>
        BasicEffect treeEffect;
        VertexDeclaration treeVertexDecl;

        /// <summary>
        /// Holds one ball model per map node on the AI car's path back from its next target. Update
        /// rebuilds it whenever that target changes.
        /// </summary>
        List<GameModel> debugList = new List<GameModel>();
        /// <summary>
        /// Remembers the last AI target, so the ball list is rebuilt only when the target changes.
        /// </summary>
        MapNode debugNode = null;

        /// <summary>
        /// When true, Update places the camera behind cars[1] instead of the player car.
        /// </summary>
        public bool watchingComputer = false;
        public delegate void TerrainEvent(object sender);
        /// <summary>
        /// Raised from the terrain thread, so its handlers run on that thread and not on the game
        /// loop's thread.
        /// </summary>
        public TerrainEvent terrainReady;

        int frames = 0;

        /// <summary>
        /// viewMatrix is rebuilt every Update from cameraPosition and lookPosition.
        /// projectionMatrix is set once in the constructor and also serves the off-screen tree
        /// render.
        /// </summary>
        Matrix viewMatrix;
        Matrix projectionMatrix;
        Vector3 cameraPosition;
        Vector3 lookPosition;

        /// <summary>
        /// Each entry pairs a 3D model with a billboard made from it by addTrees. Every frame
        /// drawDrawableObjects decides by camera distance which form is drawn.
        /// </summary>
        public List<DrawableObject> objectList;
        /// <summary>
        /// Both lists are rebuilt on every Draw, so they only hold the current frame's choices.
        /// </summary>
        List<GameModel> tempModels;
        List<Tree> tempSprites;

        /// <summary>
        /// Placed at the camera but oriented and moving with the player car, see Update.
        /// </summary>
        AudioListener listener;

        /// <summary>
        /// score is the player's latest total. oldScore is the total shown on screen.
        /// scoreDifference is the gain being animated. transitionScore is the gain that gets added
        /// to oldScore when the next 121-update cycle ends. scoreCounter counts updates within the
        /// current cycle.
        /// </summary>
        long score;
        long oldScore;
        long transitionScore;
        long scoreDifference;
        int scoreCounter;

        public Thread terrainThread;

        /// <summary>
        /// This view renders sprites.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="g"></param>
        /// <param name="c"></param>
        public RacingGameView(Game owner, GraphicsDeviceManager g, ContentManager c, SoundManager s): base(owner,g,c,s)
        {
            // Placeholder view used until the first Update computes the chase camera.
            viewMatrix = Matrix.CreateLookAt(new Vector3(100, 100, -250), new Vector3(0, 0, 0), Vector3.Up);
            
            // 45-degree field of view with near and far planes at 1 and 10000 units. Anything
            // farther than 10000 is clipped.
            projectionMatrix= Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, graphics.GraphicsDevice.Viewport.AspectRatio, 1f, 10000f);

            physics = new Physics();

            //Initialize terrain in a seperate thread
            terrainThread = new Thread(new ThreadStart(initializeTerrain));
            // The thread runs alongside the rest of construction. The terrain field is assigned at
            // the start of initializeTerrain, before its effect, textures and buffers are set, so
            // terrainReady and not a non-null terrain is the signal that everything is in place.
            terrainThread.Start();
            
            watchingComputer = false;
            
            //Initialize the drawable objects (trees, others...)
            objectList = new List<DrawableObject>();
            
            // The listener is handed to the sound manager in loadContent and moved every Update.
            listener = new AudioListener();
            s.addSoundEffects(c);
            s.has3DSounds = true;
        }

        /// <summary>
        /// This function loads the Heightmap, terrain shaders, textures and buffers
        /// </summary>
        public void initializeTerrain()
        {
            // Builds the terrain from a heightmap texture, a second map texture and two numeric
            // scale arguments. getHeight, mapScale and mapTexture used elsewhere all come from
            // this object.
            terrain = new Terrain(Content.Load<Texture2D>("Textures\\heightmap3"),
                                                    Content.Load<Texture2D>("Textures\\tsrMap"), 20f, 0.05f, Content);
            terrain.effect = Content.Load<Effect>("Shaders\\terrainEffect");
            // The technique is looked up by name, so the effect file must define "SimplePixel".
            terrain.effect.CurrentTechnique = terrain.effect.Techniques["SimplePixel"];

            terrain.textures[0] = Content.Load<Texture2D>("Textures\\Dirt_mini");
            terrain.textures[1] = Content.Load<Texture2D>("Textures\\DirtyGrass_mini");
            terrain.textures[2] = Content.Load<Texture2D>("Textures\\Rock");
            terrain.textures[3] = Content.Load<Texture2D>("Textures\\Sandy_mini");

            // The four loaded textures are passed to the shader parameters texture0 to texture3.
            // These names must match the effect file.
            terrain.effect.Parameters["texture0"].SetValue(terrain.textures[0]);
            terrain.effect.Parameters["texture1"].SetValue(terrain.textures[1]);
            terrain.effect.Parameters["texture2"].SetValue(terrain.textures[2]);
            terrain.effect.Parameters["texture3"].SetValue(terrain.textures[3]);
            // Runs only after the terrain's vertex and index arrays exist, because the buffers are
            // sized from them.
            createTerrainBuffers();
            physics.add(terrain);
            debugList = new List<GameModel>();

            // Raised last, after the buffers are built and the terrain is added to physics.
            // Handlers are called only if they were attached before this point.
            if (terrainReady != null)
            {
                terrainReady(this);
            }
        }

        /// <summary>
        /// Create the buffers to draw the terrain.
        /// </summary>
        public void createTerrainBuffers()
        {
            // Buffer size is the vertex count times the per-vertex size. For example, 10000
            // vertices of a 32-byte vertex give 320000 bytes.
            terrainVertexBuffer = new VertexBuffer(graphics.GraphicsDevice,
                terrain.vertex.Length * Terrain.MyVertex.SizeInBytes, BufferUsage.WriteOnly);

            terrainVertexBuffer.SetData<Terrain.MyVertex>(terrain.vertex);

            // Indices are 32-bit ints. drawTerrain relies on this when it divides the buffer size
            // by sizeof(int).
            terrainIndexBuffer = new IndexBuffer(graphics.GraphicsDevice, typeof(int), terrain.indices.Length, BufferUsage.WriteOnly);

            terrainIndexBuffer.SetData(terrain.indices);

            terrainVertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice,
                Terrain.MyVertex.VertexElements);

            // Binds the new buffers at once. drawTerrain binds them again each frame, because
            // drawing the car and the models replaces these device bindings.
            graphics.GraphicsDevice.Vertices[0].SetSource(terrainVertexBuffer, 0, Terrain.MyVertex.SizeInBytes);
            graphics.GraphicsDevice.Indices = terrainIndexBuffer;
        }
        /// <summary>
        /// Renders a model to a texture and then later places it as a billboard.
        /// This could be significantly improved in terms of performance.
        /// </summary>
        /// <param name="gm"></param>
        public void addTrees(GameModel gm)
        {
            //Some preparations to initialize the rendering.
            RenderTarget2D treeRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, 1280, 720, 1, SurfaceFormat.Color);
            // The current target is saved so normal drawing can go back to it after the off-screen
            // render.
            RenderTarget renderTarget = graphics.GraphicsDevice.GetRenderTarget(0);
            graphics.GraphicsDevice.SetRenderTarget(0, treeRenderTarget);
            // Clearing to pure white matters: the loop below turns exactly white pixels
            // transparent, so the background drops out. Any pure white pixel inside the model does
            // too.
            graphics.GraphicsDevice.Clear(Color.White);

            Matrix[] bones = new Matrix[gm.model.Bones.Count];
            gm.model.CopyAbsoluteBoneTransformsTo(bones);
            Matrix world = gm.modelMatrix * Matrix.CreateTranslation(gm.position);

            // Camera sits 1000 units along negative Z from the model and looks at its position. It
            // uses the main projection, so the 1280x720 target gets the same aspect handling as
            // the screen.
            Matrix treeTempView = Matrix.CreateLookAt(gm.position+ new Vector3(0, 0, -1000), gm.position + new Vector3(0, 0, 0), Vector3.Up);

            //render the model to a RenderTarget.
            foreach (ModelMesh mesh in gm.model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = bones[mesh.ParentBone.Index] * world;

                    effect.View = treeTempView;

                    effect.Projection = projectionMatrix;

                }
                mesh.Draw();
            }

            // Returns to the render target saved before drawing, so later drawing reaches the
            // previous target again.
            graphics.GraphicsDevice.SetRenderTarget(0, renderTarget as RenderTarget2D);
            //Get the texture from the target
            Texture2D treeTexture = treeRenderTarget.GetTexture();
            
            //Gets the colors from the texture
            Color[] pixels= new Color[treeTexture.Width*treeTexture.Height];
            // Reads back the whole 1280x720 image, which is why this method is costly per tree.
            treeTexture.GetData(pixels);

            //Change the texture so there will be no backgorund color.
            //XNA does not seem to support textures with alpha, thats why this is necessary.
            for (int i = 0; i < pixels.Length; i++)
            {
                // The three tests together mean R, G and B all equal 255. For example,
                // (255,255,255) gets alpha 0, while (254,255,255) stays opaque.
                if (pixels[i].R == pixels[i].G && pixels[i].B == 255 &&
                    pixels[i].G == pixels[i].B)
                {
                    pixels[i].A = 0;
                }
            }
            // The keyed pixels are written back into the same texture that the billboard will use.
            treeTexture.SetData(pixels);

            //add the texture to the drawable objects.
            objectList.Add(new DrawableObject(gm,treeTexture));
        }

        public override void loadContent(List<Car> c, int ci)
        {
            // The base call runs first. The score lines below read cars[0], not c[0].
            base.loadContent(c, ci);
            for (int i = 0; i < c.Count; i++)
            {
                // Every car starts upright with an identity orientation before physics takes it
                // over.
                c[i].orientation = Matrix.Identity;
                physics.add(c[i]);
                // Index 0 is the player car, which is heard through playPlayerCarSounds. Only the
                // other cars get positional emitters.
                if (i > 0)
                {
                    sounds.addEmitter(c[i].emitter);
                }
            }
            sounds.addListener(listener);
            // Starting oldScore at the current score keeps any score the car already has from
            // playing as a pop-up gain.
            score = cars[0].scores;
            oldScore = score;
            scoreCounter = 0;

            scoreDifference = 0;
            
            // One textured, default-lit effect for all billboards. World stays identity because
            // the quad vertices are already in world space.
            treeEffect = new BasicEffect(graphics.GraphicsDevice, null);
            treeEffect.World = Matrix.Identity;
            treeEffect.EnableDefaultLighting();
            treeEffect.TextureEnabled = true;
            // The quad vertex arrays drawn in drawSprites must use this position, normal and
            // texture layout.
            treeVertexDecl = new VertexDeclaration(graphics.GraphicsDevice,
                VertexPositionNormalTexture.VertexElements);
        }

        public void addModels(List<GameModel> p, List<GameModel> a)
        {
            // Stores references to the caller's lists, so the barrels added below also show up in
            // the caller's active list.
            passiveModels = p;
            activeModels = a;



            // The XML file is optional. Without it, only the models passed in are registered.
            if (File.Exists(Content.RootDirectory + "/objects.xml"))
            {
                XmlDocument objectXml = new XmlDocument();
                FileStream fs = new FileStream(Content.RootDirectory + "/objects.xml", FileMode.Open, FileAccess.Read);
                objectXml.Load(fs);
                fs.Close();
                // One barrel model is shared by every node marker.
                Model barrel = Content.Load<Model>("Models/Barrel");

                //Loads the "Nodes", which are used for the Artificial Intelligence
                foreach (XmlElement xmlnode in objectXml.GetElementsByTagName("Node"))
                {
                    // Reads the second and fourth child elements as X and Z and the first as the
                    // name, so element order in the XML matters. Y is taken from the terrain
                    // height, so the terrain must be loaded before this runs.
                    Vector3 position = new Vector3(float.Parse(xmlnode.ChildNodes[1].InnerText), 0, float.Parse(xmlnode.ChildNodes[3].InnerText));
                    position.Y = terrain.getHeight(position);
                    activeModels.Add(new GameModel(barrel, xmlnode.ChildNodes[0].InnerText, position, 10f));
                }
            }
            
            // Every active model, including the new barrels, is registered with physics. Passive
            // models are not.
            foreach (GameModel gm in activeModels)
            {
                physics.add(gm);
            }
        }

        /// <summary>
        /// This is the main rendering function, which orchestrates the other functions
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            frames++;
            // Alpha blending and depth testing are reset every frame, because the SpriteBatch pass
            // at the end of the previous frame changes these render states.
            graphics.GraphicsDevice.Clear(Color.CornflowerBlue);
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            // Order matters: drawDrawableObjects draws nothing itself but fills tempModels and
            // tempSprites, so it must come before drawModels and drawSprites. Billboards come last
            // among the 3D passes, and the HUD is drawn over everything inside one SpriteBatch.
            drawTerrain();
            drawCar();
            drawDrawableObjects();
            drawModels();
            drawSprites();
            spriteBatch.Begin();
            drawUI();
            drawScoreEffects();
            spriteBatch.End();
        }

        /// <summary>
        /// Sorts the objects into 3D models or sprites
        /// </summary>
        public void drawDrawableObjects()
        {
            tempModels = new List<GameModel>();
            tempSprites = new List<Tree>();

            foreach (DrawableObject d in objectList)
            {
                // Between 1850 and 2100 units an object goes into both lists, so the model and the
                // billboard crossfade. At 2000, the sprite alpha is 150/250 = 0.6 and the model
                // alpha is 1 - 100/200 = 0.5. At 2200, only the sprite is used, with alpha capped
                // at 1. Below 1900, the model alpha is greater than 1; at 1800 it is 1.5.
                float distance = Vector3.Distance(d.gameModel.position, cameraPosition);
                if (distance > 1850f)
                {
                    d.tree.alphaLevel = Math.Min((distance - 1850f) / 250f, 1f);
                    tempSprites.Add(d.tree);
                    d.is3D = false;
                }
                if (distance < 2100f)
                {
                    if (!d.is3D)
                    {
                        // On the frame an object switches from billboard to model, the model is
                        // given the quad's facing so the two forms line up.
                        d.gameModel.setNormal(d.tree.quad.Normal);
                    }
                    d.gameModel.alphaLevel =1.0f- (distance - 1900f) / 200f;
                    tempModels.Add(d.gameModel);
                    // Set after the sprite branch, so any object closer than 2100 ends the frame
                    // marked 3D.
                    d.is3D = true;
                }
            }
        }

        /// <summary>
        /// Draws the sprites. This part could be significantly improved as well.
        /// </summary>
        public void drawSprites()
        {
            // Reference direction for the half-space test below. It is the same for every quad
            // this frame.
            Vector3 camDirection = lookPosition - cameraPosition;
            camDirection.Normalize();

            List<Tree> drawingSet = new List<Tree>();
            // Terrain tree quads are always candidates. Far objects are added only as the sprites
            // picked this frame.
            drawingSet.AddRange(terrain.treeQuads);
            drawingSet.AddRange(tempSprites);

            for (int i = 0; i < drawingSet.Count; i++)
            {
                treeEffect.Texture = drawingSet[i].texture;

                Quad q = drawingSet[i].quad;
                Vector3 qDirection = q.Origin - cameraPosition;
                qDirection.Normalize();
                // Angle between the camera's facing and the direction to the quad. Under 90
                // degrees, the dot product is positive and the quad is in front of the camera.
                float angle = (float)Math.Acos((Vector3.Dot(qDirection, camDirection)));

                //if the trees are less than a right angle away they are drawn. otherwise they are not,
                //because they would not be seen anyway.
                if (angle < Math.PI / 2)
                {
                    //only if the trees are not too far.
                    if ((q.Origin - cameraPosition).Length() < 6000f)
                    {
                        Vector3 toCamera = cameraPosition - q.Origin;
                        toCamera.Normalize();
                        // Turns the quad to face the camera before drawing. This changes the
                        // quad's stored normal, which drawDrawableObjects later reads.
                        q.setNormal(toCamera);
                        graphics.GraphicsDevice.VertexDeclaration = treeVertexDecl;
                        treeEffect.World = Matrix.Identity;

                        treeEffect.View = viewMatrix;
                        treeEffect.Projection = projectionMatrix;

                        treeEffect.Alpha = drawingSet[i].alphaLevel;

                        treeEffect.Begin();
                        foreach (EffectPass pass in treeEffect.CurrentTechnique.Passes)
                        {
                            pass.Begin();
                            // Each quad is 4 vertices and 2 triangles taken from its own index
                            // array.
                            graphics.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                                q.Vertices, 0, 4, q.Indexes, 0, 2);
                            pass.End();
                        }
                        treeEffect.End();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the Car
        /// </summary>
        public void drawCar()
        {
            foreach (Car c in cars)
            {
                Matrix[] bones = new Matrix[c.model.Bones.Count];
                c.model.CopyAbsoluteBoneTransformsTo(bones);

                Matrix rotation = Matrix.Identity;
                
                //draws the car body
                float drift=1f;
                // Body yaw follows the change in heading since the previous frame, scaled by -10,
                // or by -40 while drifting. For example, a turn of 0.01 radians gives a -0.1
                // radian lean, or -0.4 when drifting.
                if (c.isDrifting)
                {
                    drift *= 4f;
                }
                rotation = Matrix.CreateRotationY((c.previousFacingDirection.Y - c.facingDirection.Y) * -10 * drift);

                // Applied in order: model-local transform, lean, car orientation, then translation
                // to the car position.
                Matrix world = c.modelMatrix * rotation * c.orientation * Matrix.CreateTranslation(c.position);
                foreach (ModelMesh mesh in c.model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = bones[mesh.ParentBone.Index] * world;

                        effect.View = viewMatrix;

                        effect.Projection = projectionMatrix;

                    }
                    mesh.Draw();
                }
                // The same lean is passed on so that wheels and rims rotate with the body.
                drawCarParts(c,rotation);
            }
        }

        /// <summary>
        /// draws the tires and the rims
        /// </summary>
        /// <param name="car"></param>
        /// <param name="rotation"></param>
        public void drawCarParts(Car car,Matrix rotation)
        {

            // Always draws four wheels, so tires and rims must each hold at least four entries.
            for (int i = 0; i < 4; i++)
            {
                // Spins each wheel about its X axis. The wheel offset is rotated by orientation
                // and lean before it is added to the car position, so the wheels stay attached as
                // the body turns. Rims reuse the tire offsets, so each rim sits on its tire.
                Matrix wheelRotation = Matrix.CreateRotationX(-car.wheelRotationAmount);
                //Draws the tires
                Matrix modelMatrix = car.tires[i].modelMatrix * wheelRotation *rotation* car.orientation * Matrix.CreateTranslation(car.position + Vector3.Transform(car.tires[i].position, car.orientation * rotation)) ;

                Matrix[] bones = new Matrix[car.tires[i].model.Bones.Count];
                car.tires[i].model.CopyAbsoluteBoneTransformsTo(bones);

                foreach (ModelMesh mesh in car.tires[i].model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = bones[mesh.ParentBone.Index] * modelMatrix;

                        effect.View = viewMatrix;

                        effect.Projection = projectionMatrix;
                    }
                    mesh.Draw();
                }

                //Draws the rims

                modelMatrix = car.rims[i].modelMatrix * wheelRotation *rotation* car.orientation *Matrix.CreateTranslation(car.position+ Vector3.Transform(car.tires[i].position,car.orientation*rotation));

                bones = new Matrix[car.rims[i].model.Bones.Count];
                car.rims[i].model.CopyAbsoluteBoneTransformsTo(bones);

                foreach (ModelMesh mesh in car.rims[i].model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = bones[mesh.ParentBone.Index] * modelMatrix;

                        effect.View = viewMatrix;

                        effect.Projection = projectionMatrix;
                    }
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Draws the models
        /// </summary>
        public void drawModels()
        {
            // All three lists share one rule: a model is drawn only if it is in front of the
            // camera and closer than 3000 units. Each mesh effect also takes the model's
            // alphaLevel.
            Vector3 camDirection = lookPosition - cameraPosition;
            camDirection.Normalize();
            foreach (GameModel gm in passiveModels)
            {
                Vector3 gmDirection = gm.position - cameraPosition;
                gmDirection.Normalize();
                float angle = (float)Math.Acos((Vector3.Dot(gmDirection, camDirection)));
                if (angle < Math.PI / 2)
                {
                    if ((gm.position - cameraPosition).Length() < 3000f)
                    {
                        Matrix[] bones = new Matrix[gm.model.Bones.Count];
                        gm.model.CopyAbsoluteBoneTransformsTo(bones);
                        
                        Matrix world = gm.modelMatrix * Matrix.CreateTranslation(gm.position);
                        foreach (ModelMesh mesh in gm.model.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.Alpha = gm.alphaLevel;
                                effect.World = bones[mesh.ParentBone.Index] * world;

                                effect.View = viewMatrix;

                                effect.Projection = projectionMatrix;

                            }
                            mesh.Draw();
                        }
                    }
                }
            }
            // These are whatever physics.activePhysicsList held after the last Update.
            foreach (GameModel gm in activeModels)
            {
                Vector3 gmDirection = gm.position - cameraPosition;
                gmDirection.Normalize();
                float angle = (float)Math.Acos((Vector3.Dot(gmDirection, camDirection)));
                if (angle < Math.PI / 2)
                {
                    if ((gm.position - cameraPosition).Length() < 3000f)
                    {
                        Matrix[] bones = new Matrix[gm.model.Bones.Count];
                        gm.model.CopyAbsoluteBoneTransformsTo(bones);

                        Matrix world = gm.modelMatrix * Matrix.CreateTranslation(gm.position);
                        foreach (ModelMesh mesh in gm.model.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.Alpha = gm.alphaLevel;
                                effect.World = bones[mesh.ParentBone.Index] * world;

                                effect.View = viewMatrix;

                                effect.Projection = projectionMatrix;

                            }
                            mesh.Draw();
                        }
                    }
                }
            }
            // Filled earlier in this Draw by drawDrawableObjects, so it is empty or stale if that
            // call is moved after this one.
            foreach (GameModel gm in tempModels)
            {
                Vector3 gmDirection = gm.position - cameraPosition;
                gmDirection.Normalize();
                float angle = (float)Math.Acos((Vector3.Dot(gmDirection, camDirection)));
                if (angle < Math.PI / 2)
                {
                    if ((gm.position - cameraPosition).Length() < 3000f)
                    {
                        Matrix[] bones = new Matrix[gm.model.Bones.Count];
                        gm.model.CopyAbsoluteBoneTransformsTo(bones);

                        Matrix world = gm.modelMatrix * Matrix.CreateTranslation(gm.position);
                        foreach (ModelMesh mesh in gm.model.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.Alpha = gm.alphaLevel;
                                effect.World = bones[mesh.ParentBone.Index] * world;

                                effect.View = viewMatrix;

                                effect.Projection = projectionMatrix;

                            }
                            mesh.Draw();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the Terrain
        /// </summary>
        public void drawTerrain()
        {

            // The terrain vertices are already in world space, so the world matrix is identity.
            Matrix worldmatrix = Matrix.Identity;

            // The shader gets one combined world-view-projection matrix.
            terrain.effect.Parameters["CombinedMatrix"].SetValue(worldmatrix * viewMatrix * projectionMatrix);
            terrain.effect.Begin();
            foreach (EffectPass pass in terrain.effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Vertex source, indices and declaration are set again on each pass, because the
                // model and car drawing earlier in the frame replaced them.
                graphics.GraphicsDevice.Vertices[0].SetSource(terrainVertexBuffer, 0, Terrain.MyVertex.SizeInBytes);
                graphics.GraphicsDevice.Indices = terrainIndexBuffer;
                graphics.GraphicsDevice.VertexDeclaration = terrainVertexDeclaration;
                // Counts come from the buffer sizes. For example, 2400 bytes of int indices make
                // 600 indices and 200 triangles.
                int totalVertices = terrainVertexBuffer.SizeInBytes / Terrain.MyVertex.SizeInBytes;
                int totalPrimitives = terrainIndexBuffer.SizeInBytes / sizeof(int) / 3;
                graphics.GraphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList, 0, 0, totalVertices, 0, totalPrimitives);

                pass.End();
            }
            terrain.effect.End();
        }

        /// <summary>
        /// Draws the User Interface
        /// </summary>
        public void drawUI()
        {
            Rectangle titleSafeArea = graphics.GraphicsDevice.Viewport.TitleSafeArea;

            string line1 = "FenroRix v0.01";

            string text = "";
            text += "Car: " + cars[0].name + "\n";
            // Speed is multiplied by 0.36 for the km/h figure, so 100 units shows 36 km/h.
            text +="Speed: "+ (int)(cars[0].getSpeed() * 0.36) + " km/h\n\n";
            // Shows oldScore, not score, divided by 10, so the shown number trails real gains
            // until the pop-up finishes.
            string score = "Score: " + oldScore / 10;

            // Scales the car's X and Z into minimap pixels by dividing by 8 times the terrain's
            // map scale. The result is added to a fixed anchor near the top-right corner.
            Vector2 playerPos= new Vector2(cars[0].position.X / (8f*terrain.mapScale), cars[0].position.Z / (8f * terrain.mapScale));
            // Turns the "V" marker to match the car's heading. The added pi flips its direction.
            float angle = -cars[0].facingDirection.Y + (float)Math.PI;

            // Each text is drawn twice, a black copy offset by one pixel and then a white copy, to
            // give a drop shadow.
            spriteBatch.DrawString(spriteFont, line1, new Vector2(titleSafeArea.Left + 1, titleSafeArea.Top + 1), Color.Black, 0,new Vector2(0,0),2, SpriteEffects.None, 0);
            spriteBatch.DrawString(spriteFont, line1, new Vector2(titleSafeArea.Left, titleSafeArea.Top), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0);

            spriteBatch.DrawString(spriteFont, text, new Vector2(titleSafeArea.Left + 1, titleSafeArea.Bottom - 50), Color.Black);
            spriteBatch.DrawString(spriteFont, text, new Vector2(titleSafeArea.Left, titleSafeArea.Bottom - 49), Color.White);

            spriteBatch.DrawString(spriteFont, score, new Vector2(titleSafeArea.Left+400+1, titleSafeArea.Top+10+1), Color.Black, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None,0);
            spriteBatch.DrawString(spriteFont, score, new Vector2(titleSafeArea.Left + 400, titleSafeArea.Top + 10), Color.White, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None,0);

            // Map texture at one eighth of its size, mirrored horizontally, anchored 128 pixels in
            // from the right edge.
            spriteBatch.Draw(terrain.mapTexture, new Vector2(titleSafeArea.Right-128,titleSafeArea.Top),null,Color.White,0,new Vector2(0,0),0.125f,SpriteEffects.FlipHorizontally,0);
            spriteBatch.DrawString(spriteFont, "V", new Vector2(titleSafeArea.Right - 128,titleSafeArea.Top+128)+playerPos, Color.Black, angle, new Vector2(5, 10), 0.5f, SpriteEffects.None, 0);
            spriteBatch.DrawString(spriteFont, "V", new Vector2(titleSafeArea.Right - 128 + 1, titleSafeArea.Top + 128 - 1) + playerPos, Color.White, angle, new Vector2(5, 10), 0.5f, SpriteEffects.None, 0);
            
        }

        public void drawScoreEffects()
        {
            // Draws only while a gain of 1500 or more is being animated.
            if (scoreDifference > 0)
            {

                Rectangle titleSafeArea = graphics.GraphicsDevice.Viewport.TitleSafeArea;

                // Moves the "+gain" text from the screen centre toward a point next to the score
                // label over each 120-update cycle. At scoreCounter 60 it is halfway.
                Vector2 scorePosition = new Vector2(MathHelper.Lerp(titleSafeArea.Center.X, titleSafeArea.Left + 400 + 60, (float)scoreCounter / 120), MathHelper.Lerp(titleSafeArea.Center.Y, titleSafeArea.Top + 10, (float)scoreCounter / 120));
                spriteBatch.DrawString(spriteFont, "+" + scoreDifference / 10, scorePosition + Vector2.One, Color.Black);
                spriteBatch.DrawString(spriteFont, "+" + scoreDifference / 10, scorePosition, Color.White);
            }
        }
        private void drawDebugInfo(GameTime gameTime)
        {
            string line1;

            if (gameTime.ElapsedRealTime.TotalMilliseconds > 0)
            {
                line1 = "";
                // Frame rate from elapsed real milliseconds, so 16.7 ms reads as 59. The check
                // above avoids dividing by zero.
                line1 += "fps " + (int)((1 / gameTime.ElapsedRealTime.TotalMilliseconds) * 1000) + "\n";
                if (cars[0].isDrifting)
                {
                    line1 += "DRIFTING!!\n";
                }
                // Casts cars[1] to AICar, so this only works when an AI car is at index 1.
                line1 += "Target speed: "+((AICar)cars[1]).targetSpeed* 0.36f+"km/h\n";
                spriteBatch.DrawString(spriteFont, line1, new Vector2(865, 665), Color.Black);
                spriteBatch.DrawString(spriteFont, line1, new Vector2(864, 664), Color.White);
            }
        }

        /// <summary>
        /// The main update function
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Cars move first, then physics resolves the step, and the physics result replaces the
            // active model list.
            for (int i = 0; i < cars.Count; i++)
            {
                cars[i].updatePosition();
            }
            physics.update(gameTime);
            activeModels = physics.activePhysicsList;
            score = cars[0].scores;
            // Every 121 updates the pending gain is added to oldScore. For example, with oldScore
            // 1000 and score 4000, the gap of 3000 is at least 1500, so it becomes transitionScore
            // and animates as "+300" before being added at the next cycle's end. A gap of 500 is
            // added at once with no pop-up.
            scoreCounter++;
            if (scoreCounter > 120)
            {
                oldScore += transitionScore;
                scoreCounter = 0;
                scoreDifference = score - oldScore;
                if (scoreDifference < 1500)
                {
                    oldScore +=  scoreDifference;
                    scoreDifference = 0;
                }
                transitionScore = scoreDifference;
            }
            foreach (Car c in cars)
            {
                // Each emitter follows its car's position, axes and velocity, so its sound is
                // placed relative to the listener.
                c.emitter.Position = c.position;
                c.emitter.Forward = c.orientation.Forward;
                c.emitter.Up = c.orientation.Up;
                c.emitter.Velocity = c.centerVelocity;
            }
            if (GeneralVariables.hasAICars)
            {
                // When AI cars are on, cars[1] is assumed to be an AICar.
                AICar aiCar = (AICar)cars[1];

                //this stuff is just for debugging
                if (debugNode == null || debugNode != aiCar.nextTarget)
                {
                    debugNode = aiCar.nextTarget;
                    debugList = new List<GameModel>();
                    MapNode node = aiCar.nextTarget;
                    while (node.parent != null)
                    {
                        Vector3 pos = new Vector3(node.position.X, terrain.getHeight(node.position), node.position.Y);
                        debugList.Add(new GameModel(Content.Load<Model>("Models\\ball"), pos, 100));
                        node = node.parent;
                    }
                }
                // Enlarges one ball, picked by counting back from the end of the list. For
                // example, 10 balls and current node number 3 give index 6.
                debugList[(debugList.Count - aiCar.current.number) - 1].modelMatrix = Matrix.Identity * Matrix.CreateScale(2);
            }
            if (watchingComputer)
            {
                // AI view: an offset 50 up and 400 back, turned by the AI car's yaw, looking at a
                // point 50 above the car.
                Matrix aiCarRotation = Matrix.CreateRotationY(cars[1].facingDirection.Y);
                cameraPosition = cars[1].position + Vector3.Transform(new Vector3(0, 50, 400),
                    aiCarRotation);
                lookPosition = cars[1].position + new Vector3(0, 50, 0);
            }
            
            else
            {
                // Takes the car's backward vector flat, then adds a tenth of the full vector so
                // part of the body's pitch carries through. The camera goes 200 units along the
                // result and 30 up, and is kept at least 30 above the terrain.
                Vector3 backwards = new Vector3(cars[0].orientation.Backward.X, 0, cars[0].orientation.Backward.Z);
                backwards = backwards + cars[0].orientation.Backward / 10;
                backwards.Normalize();
                cameraPosition = cars[0].position + 200 * (backwards) + new Vector3(0, 30, 0);
                float camHeight = terrain.getHeight(cameraPosition);
                if (cameraPosition.Y < camHeight + 30)
                {
                    cameraPosition.Y = camHeight + 30;
                }
                lookPosition = cars[0].position + new Vector3(0, 30, 0);
                
            }
            viewMatrix = Matrix.CreateLookAt(cameraPosition, lookPosition, Vector3.Up);
            // Audio is heard from the camera position, but facing and velocity follow the player
            // car.
            listener.Position = cameraPosition;
            listener.Forward = cars[0].orientation.Forward;
            listener.Up = cars[0].orientation.Up;
            listener.Velocity = cars[0].centerVelocity;

            // Each AI car's km/h speed is divided by its maxSpeed to give an engine level. For
            // example, 72 over 144 is 0.5. AI sound slots start at 0 while AI cars start at index
            // 1.
            for (int i = 1; i <= GeneralVariables.aiCarCount; i++)
            {
                float speedAmt = Math.Abs(cars[i].getSpeed()) * 0.36f;
                sounds.playAICarSounds(i-1, speedAmt / cars[i].maxSpeed);
            }
            sounds.playPlayerCarSounds(Math.Abs(cars[0].getSpeed()) * 0.36f / cars[0].maxSpeed);
            // Braking sound only while on the ground, drifting and above 50 km/h on the same 0.36
            // scale as the HUD.
            if (cars[0].isOnGround && cars[0].isDrifting && (int)(cars[0].getSpeed() * 0.36f) > 50)
            {
                sounds.startBraking();
            }
            else
            {
                sounds.stopBraking();
            }

        }

        public void updateModelsPosition()
        {
            foreach (GameModel gm in activeModels)
            {
                // Runs each active model's own position update. Update does not call this method.
                gm.updatePosition();
            }
        }

        /// <summary>
        /// Called when the game is started
        /// </summary>
        public override void setActive()
        {
            foreach (Car c in cars)
            {
                // Places each car 10 units above the terrain under it and gives physics the new
                // position.
                c.position.Y = terrain.getHeight(c.position) + 10;
                physics.updateCarPosition(c);
                // Called once per car inside the loop, so the radio call repeats for every car.
                sounds.playRadio();
            }
        }
    }
}
