namespace ca.talvetec.math.lighting
{
  using System;
  using System.Collections.Generic;
  using ca.talvetec.math;
  using ca.talvetec.renderer;

  public static class Lighting
  {
    /// <summary>
    /// Simple diffuse lighting
    /// </summary>
    /// <param name="position">position of point</param>
    /// <param name="normal">normal of point</param>
    /// <param name="colour">colour of point</param>
    /// <param name="lightPosition">position of light</param>
    /// <param name="lightColour">colour of light</param>
    /// <param name="lightIntensity">light intensity used as a 0/1 multiplier</param>
    /// <returns>resulting colour</returns>
    public static Point Diffuse(Point position, Point normal, Point colour, Point lightPosition, Point lightColour, double lightIntensity)
    {
      Point light = lightPosition - position;
      light.Normalize();

      double dot = light.Dot(normal) * lightIntensity;
      if (dot < 0) {
        return new Point(0, 0, 0, 1);
      }

      colour = (colour * lightColour * dot).Clamp(0, 1);

      colour.w = 1;
      return colour;
    }

    /// <summary>
    /// Phong reflection single light
    /// </summary>
    /// <param name="camera">camera position</param>
    /// <param name="position">position of point</param>
    /// <param name="normal">normal of point</param>
    /// <param name="ambient">ambient</param>
    /// <param name="diffuse">diffuse</param>
    /// <param name="specular">specular</param>
    /// <param name="light">light</param>
    public static Point PhongReflection(Point camera, Point position, Point normal, Point ambient, Point diffuse, Point specular, double shininess, Light light)
    {
      Point l = light.Position - position;
      l.Normalize();

      double dot = l.Dot(normal);
      Point colour = ambient;

      if (dot > 0) {
        Point reflection = (l * -1).Reflect(normal);
        reflection.Normalize();

        Point v = camera - position;
        v.Normalize();

        colour += (diffuse * light.Colour * dot + specular * light.Colour * Math.Pow(Math.Max(reflection.Dot(v), 0), shininess)) * light.AttenuationFactor(position.Distance(light.Position));

        colour = colour.Clamp(0, 1);
      }

      colour.w = 1;
      return colour;
    }

    /// <summary>
    ///  Phong reflection multiple lights
    /// </summary>
    /// <param name="camera">camera position</param>
    /// <param name="position">position of point</param>
    /// <param name="normal">normal of point</param>
    /// <param name="ambient">ambient</param>
    /// <param name="diffuse">diffuse</param>
    /// <param name="specular">specular</param>
    /// <param name="shininess">shininess</param>
    /// <param name="light">light list</param>
    public static Point PhongReflection(Point camera, Point position, Point normal, Point ambient, Point diffuse, Point specular, double shininess, List<Light> light)
    {
      Point v = camera - position;
      v.Normalize();

      Point colour = ambient;
      for (int i = 0; i < light.Count; i++) {
        // direction of point
        Point l = light[i].Position - position;
        l.Normalize();

        double dot = l.Dot(normal);

        if (dot > 0) {
          // reflection
          Point reflection = (l * -1).Reflect(normal);
          reflection.Normalize();

          colour += (diffuse * light[i].Colour * dot + specular * light[i].Colour * Math.Pow(Math.Max(reflection.Dot(v), 0), shininess)) * light[i].AttenuationFactor(position.Distance(light[i].Position));
        }
      }

      colour = colour.Clamp(0, 1);
      colour.w = 1;
      return colour;
    }
  }
}
